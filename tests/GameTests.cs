using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The scene is the stand-in engine's static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    readonly Level level;

    // Each test starts on an emptied scene with the level loaded; no frame has run yet.
    public GameTests()
    {
        // Clearing first drops every object left by the previous test, and the fixed seed makes
        // anything drawn from UnityEngine.Random repeat between runs, so the orders and clients
        // asserted below stay the same.
        Engine.Clear();
        UnityEngine.Random.InitState(5);
        level = new Level();
    }

    static Rigidbody Body(GameObject g) => g.GetComponent<Rigidbody>();
    /// <summary>
    /// Live counts only active objects, while Gone means the object has left Engine.Objects, so it
    /// tells destruction apart from deactivation.
    /// </summary>
    static List<GameObject> Live(string name) => Engine.Objects.Where(g => g.name == name && g.activeInHierarchy).ToList();
    static bool Gone(GameObject g) => !Engine.Objects.Contains(g);
    /// <summary>
    /// Cupcake(i) is the station's child at index i, so the indices shift once a served cupcake is
    /// removed.
    /// </summary>
    GameObject Cupcake(int i) => level.station.transform.GetChild(i).gameObject;
    List<Cupcake> Wanted => level.donutManager.cupCakeWanted;
    /// <summary>
    /// Picks the zone an order asks for from whether its sample cupcake shows its "Chocolat" child.
    /// </summary>
    GameObject Zone(Cupcake order) => order.cupcakeGameobject.transform.Find("Chocolat").gameObject.activeSelf ? level.chocolate : level.classic;

    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"{expected} != {actual}");

    static void Until(Func<bool> done)
    {
        // Steps at most 2000 frames and then asserts, so a condition that never comes true fails
        // the test instead of hanging it.
        for (int i = 0; i < 2000 && !done(); i++) Engine.Step(Level.Frame);
        Assert.True(done());
    }

    // How many times the trigger plays over the time: the animator plays a set trigger once and
    // clears it.
    static int Plays(Animator animator, string trigger, float seconds)
    {
        int n = 0;
        for (float t = 0; t <= seconds; t += Level.Frame)
        {
            if (animator.GetBool(trigger))
            {
                animator.ResetTrigger(trigger);
                n++;
            }
            Engine.Step(Level.Frame);
        }
        return n;
    }

    [Fact]
    public void DragOnTheTableFlicksTheCookieAndEndsTheCombo()
    {
        Level.Run(0.1f);
        Level.Contact(Cupcake(0), level.walls[0]);
        // The drag (3,0,1) times 4 is (12,0,4); its larger part, 12, is scaled down to 10, giving
        // (10,0,10/3). The contact that follows shows "1", so the flick ended the running combo.
        level.Drag(Vector3.zero, new Vector3(3, 0, 1));
        Near(new Vector3(10, 0, 10 / 3f), Body(level.cookie).velocity);
        Level.Contact(Cupcake(0), level.walls[0]);
        Assert.Equal("1", level.comboText.text);
    }

    /// <summary>
    /// Each velocity is the drag times 4, scaled down so its larger horizontal part is at most 10:
    /// (3,-4) becomes (12,-16), and 10/16 of that is (7.5,-10); (1,0.5) becomes (4,2), which is
    /// already within range.
    /// </summary>
    [Theory]
    [InlineData(-3, 1, -10, 10 / 3f)]
    [InlineData(1, 3, 10 / 3f, 10)]
    [InlineData(1, -3, 10 / 3f, -10)]
    [InlineData(3, 3, 10, 10)]
    [InlineData(3, -4, 7.5f, -10)]
    [InlineData(1, 0.5f, 4, 2)]
    public void FlickScalesItsLargerHorizontalPartToMaxSpeed(float dx, float dz, float vx, float vz)
    {
        Level.Run(0.1f);
        level.Drag(Vector3.zero, new Vector3(dx, 0, dz));
        Near(new Vector3(vx, 0, vz), Body(level.cookie).velocity);
    }

    [Fact]
    public void FlickIsIgnoredWhileTheCookieMovesOrOffTheTable()
    {
        Level.Run(0.1f);
        // A speed of 2 blocks the flick, while 1.9 lets it through, and the flick adds (0,0,4) to
        // the existing velocity instead of replacing it.
        Body(level.cookie).velocity = new Vector3(2, 0, 0);
        level.Drag(Vector3.zero, new Vector3(0, 0, 1));
        Near(new Vector3(2, 0, 0), Body(level.cookie).velocity);
        Body(level.cookie).velocity = new Vector3(1.9f, 0, 0);
        level.Drag(Vector3.zero, new Vector3(0, 0, 1));
        Near(new Vector3(1.9f, 0, 4), Body(level.cookie).velocity);
        Body(level.cookie).velocity = Vector3.zero;
        // From rest, a drag to (30,0,0) is expected to leave the cookie still.
        level.Drag(Vector3.zero, new Vector3(30, 0, 0));
        Near(Vector3.zero, Body(level.cookie).velocity);
    }

    [Fact]
    public void CookieHittingAWallBurstsAtTheContactAndShakesTwice()
    {
        Level.Run(0.1f);
        level.Drag(Vector3.zero, new Vector3(3, 0, 0));
        Level.Contact(level.cookie, level.walls[2]);
        GameObject burst = Live("CookieBurst").Single();
        // The burst must face along the unit vector from the wall's centre to the cookie; within 2
        // s the camera shakes twice and the burst is destroyed.
        Vector3 normal = level.cookie.transform.position - level.walls[2].transform.position;
        Near(normal / normal.magnitude, burst.transform.forward);
        Assert.True(burst.GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(2, Plays(level.cameraAnimator, "Shake", 2));
        Assert.True(Gone(burst));
    }

    [Fact]
    public void SlowOrFloorContactsOfTheCookieStayQuiet()
    {
        Level.Run(0.1f);
        // A contact while the cookie is at rest, and a floor contact after a flick, must spawn no
        // burst and must not zoom the camera.
        Level.Contact(level.cookie, level.walls[2]);
        level.Drag(Vector3.zero, new Vector3(3, 0, 0));
        Level.Contact(level.cookie, level.floor);
        Assert.Empty(Live("CookieBurst"));
        Assert.False(level.cameraAnimator.GetBool("Zooming"));
    }

    [Fact]
    public void CameraZoomsThenShakesTheAmountThenReleases()
    {
        Level.Run(0.1f);
        // The zoom starts at once, no shake comes in the first 0.15 s, three come within 2 s, and
        // then the zoom is released; an amount of 0 still gives one shake.
        level.cameraShaking.GetShake(3);
        Assert.True(level.cameraAnimator.GetBool("Zooming"));
        Assert.Equal(0, Plays(level.cameraAnimator, "Shake", 0.15f));
        Assert.Equal(3, Plays(level.cameraAnimator, "Shake", 2));
        Assert.False(level.cameraAnimator.GetBool("Zooming"));
        level.cameraShaking.GetShake(0);
        Assert.Equal(1, Plays(level.cameraAnimator, "Shake", 2));
    }

    [Fact]
    public void WallBouncesBuildACombo()
    {
        Level.Run(0.1f);
        for (int i = 0; i < 3; i++) Level.Contact(Cupcake(0), level.walls[i]);
        Assert.Equal("3", level.comboText.text);
        // After three bounces the text reads "3" at scale 1.06; 3.1 s later the combo is hidden,
        // and the next bounce starts over at 1.
        Assert.Equal(1.06f, level.comboText.transform.localScale.x, 4);
        Assert.True(level.comboAnimator.GetBool("Apparition"));
        Assert.True(level.comboParticle.isPlaying);
        Assert.True(level.catHead.GetBool("Play"));
        Level.Run(3.1f);
        Assert.False(level.comboAnimator.GetBool("Apparition"));
        Level.Contact(Cupcake(0), level.walls[0]);
        Assert.Equal("1", level.comboText.text);
    }

    [Fact]
    public void ComboHidesOnlyThreeSecondsAfterItsLastBounce()
    {
        Level.Run(0.1f);
        Level.Contact(Cupcake(0), level.walls[0]);
        // Only 2.5 s after the second bounce, though 5 s after the first, the combo still shows
        // "2"; 0.6 s more puts it 3.1 s past the last bounce, and it hides.
        Level.Run(2.5f);
        Level.Contact(Cupcake(0), level.walls[0]);
        Level.Run(2.5f);
        Assert.True(level.comboAnimator.GetBool("Apparition"));
        Assert.Equal("2", level.comboText.text);
        Level.Run(0.6f);
        Assert.False(level.comboAnimator.GetBool("Apparition"));
    }

    [Fact]
    public void ToppingServesTheWaitingClient()
    {
        Until(() => Wanted.Count > 0);
        Cupcake order = Wanted[0];
        GameObject cupcake = Cupcake(0);
        // A matching topping turns on the matching child, removes the order, sets the slider to 8
        // and plays both confetti particle systems.
        Level.Contact(cupcake, Zone(order), "OnTriggerEnter");
        Assert.True(cupcake.transform.Find(Zone(order) == level.chocolate ? "Chocolat" : "Fraise").gameObject.activeSelf);
        Assert.Empty(Wanted);
        Assert.Equal(8, level.slider.value);
        Assert.True(level.nice.GetBool("Play"));
        Assert.All(new[] { 0, 1 }, i => Assert.True(level.funFetti.transform.GetChild(i).GetComponent<ParticleSystem>().isPlaying));
        // The served cupcake is destroyed within 0.12 s, leaving two on the station, which has
        // three again a second later; the client then leaves without lowering the slider.
        Level.Run(0.12f);
        Assert.True(Gone(cupcake));
        Assert.Equal(2, level.station.transform.childCount);
        Level.Run(1);
        Assert.Equal(3, level.station.transform.childCount);
        Until(() => Gone(order.characterWhoWanted));
        Assert.Equal(8, level.slider.value);
    }

    [Fact]
    public void WrongToppingServesNobodyAndTheFirstMatchingOrderIsServed()
    {
        // With element 1 of the cupcake list removed, a classic topping must match none of the
        // three orders and leave the slider at 7, while a chocolate one serves the earliest order.
        level.donutManager.cupcakeList.RemoveAt(1);
        Until(() => Wanted.Count == 3);
        GameObject first = Wanted[0].characterWhoWanted, cupcake = Cupcake(0);
        Level.Contact(cupcake, level.classic, "OnTriggerEnter");
        Assert.Equal(3, Wanted.Count);
        Assert.Equal(7, level.slider.value);
        Level.Run(0.12f);
        Assert.True(Gone(cupcake));
        Level.Contact(Cupcake(0), level.chocolate, "OnTriggerEnter");
        Assert.Equal(2, Wanted.Count);
        Assert.DoesNotContain(Wanted, c => c.characterWhoWanted == first);
    }

    [Fact]
    public void CupcakeFreezesItsHeightOnTheFloorAndSparksOnACupcake()
    {
        Level.Run(0.1f);
        const RigidbodyConstraints rotation = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        Level.Contact(Cupcake(0), level.floor);
        Assert.Equal(rotation | RigidbodyConstraints.FreezePositionY, Body(Cupcake(0)).constraints);
        Level.Contact(Cupcake(0), level.floor, "OnCollisionExit");
        Assert.Equal(rotation, Body(Cupcake(0)).constraints);
        Level.Contact(Cupcake(0), Cupcake(1));
        Vector3 middle = (Cupcake(0).transform.position + Cupcake(1).transform.position) / 2;
        Assert.All(Live("CupcakeParticle"), p => Near(middle, p.transform.position));
        Assert.Equal(2, Live("CupcakeParticle").Count);
    }

    [Fact]
    public void UnservedClientOrdersFromItsSeatThenGivesUpAndLeaves()
    {
        Until(() => Wanted.Count > 0);
        Cupcake order = Wanted[0];
        GameObject client = order.characterWhoWanted;
        // The client's seat is found by matching positions; the order must still stand at 7.9 s
        // and be dropped by 8.1 s, with the slider lowered to 6, the client's one child removed
        // and the seat freed.
        Seat seat = level.seatGroup.Single(s => s.SeatLocation.position == client.transform.position);
        Assert.False(seat.isAvailable);
        Assert.Equal(1, client.transform.childCount);
        Level.Run(7.9f);
        Assert.Contains(order, Wanted);
        Level.Run(0.2f);
        Assert.DoesNotContain(order, Wanted);
        Assert.Equal(6, level.slider.value);
        Assert.Equal(0, client.transform.childCount);
        Assert.True(seat.isAvailable);
        Until(() => Gone(client));
    }

    [Fact]
    public void NoClientComesWhileEverySeatIsTaken()
    {
        // With every seat taken, no client arrives in 6 s; freeing seat 2 lets the next client sit
        // exactly there.
        level.seatGroup.ForEach(s => s.isAvailable = false);
        Level.Run(6);
        Assert.Equal(0, level.spawner.transform.childCount);
        level.spawner.setAvailable(level.seats[2]);
        Until(() => Wanted.Count > 0);
        Assert.Equal(level.seats[2].position, Wanted[0].characterWhoWanted.transform.position);
        Assert.Equal(1, level.spawner.transform.childCount);
    }

    [Fact]
    public void QuotaClosesTheSpawnerOnTheExactCount()
    {
        // Level.Set writes the named field of gameplay; clients leave the spawner's children as
        // they go, so the set collects every distinct one over 600 frames, and exactly 2 must
        // arrive.
        Level.Set(level.gameplay, "clientRemaining", 2);
        var arrived = new HashSet<GameObject>();
        for (int i = 0; i < 600; i++)
        {
            Engine.Step(Level.Frame);
            for (int c = 0; c < level.spawner.transform.childCount; c++) arrived.Add(level.spawner.transform.GetChild(c).gameObject);
        }
        Assert.Equal(2, arrived.Count);
    }

    [Fact]
    public void RoundEndsOnTheScoreOnceClosedAndEmpty()
    {
        // With a quota of one client, serving it ends the round with a score of "10" and the game
        // paused by a time scale of 0.
        Level.Set(level.gameplay, "clientRemaining", 1);
        Until(() => Wanted.Count > 0);
        Level.Contact(Cupcake(0), Zone(Wanted[0]), "OnTriggerEnter");
        Until(() => level.endScreen.activeSelf);
        Assert.Equal("10", level.score.text);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void ScoreIsRoundedDownAndZeroWithNoClient()
    {
        // With no clients the score is "0" rather than an error; with 7 of 9 counted, 7/9 of 10 is
        // 7.78, shown as "7".
        level.gameplay.setGameFinished();
        Assert.Equal("0", level.score.text);
        for (int i = 0; i < 9; i++) level.gameplay.setClientArrived();
        for (int i = 0; i < 7; i++) level.gameplay.setClientCounter();
        level.gameplay.setGameFinished();
        Assert.Equal("7", level.score.text);
    }

    [Fact]
    public void RateShowsOnTheSliderWithinItsRange()
    {
        Level.Run(0.1f);
        // The slider keeps the rate within 0 to 10: 12 shows as 10 and -1 as 0.
        level.rate.setRate(4);
        Assert.Equal(4, level.slider.value);
        level.rate.setRate(12);
        Assert.Equal(10, level.slider.value);
        level.rate.setRate(-1);
        Assert.Equal(0, level.slider.value);
    }

    [Fact]
    public void DynamiteRainDropsExplodingDynamitesForItsDuration()
    {
        Level.Run(0.1f);
        // A fixed spawn interval of 0.4 s over a 3 s effect must drop exactly seven dynamites,
        // each within x -6 to 6, z -4 to 4 and at a height of 1.
        Level.Set(level.dynamites, "TimeSpawnDynamite", new Vector2(0.4f, 0.4f));
        level.dynamites.StartEffect();
        float end = Time.time + 3;
        var dropped = new HashSet<GameObject>();
        GameObject first = null;
        bool exploded = false;
        // The extra 3.6 s after the end gives every dynamite time to explode and be removed, as
        // the last two asserts require.
        while (Time.time < end + 3.6f)
        {
            Engine.Step(Level.Frame);
            // A second StartEffect about halfway through must not make drops continue past the
            // first effect's end plus one frame.
            if (Time.time > end - 1.5f && Time.time < end - 1.45f) level.dynamites.StartEffect();
            foreach (GameObject d in Live("Dynamite").Where(dropped.Add))
            {
                Assert.True(Time.time <= end + Level.Frame);
                Vector3 p = d.transform.position;
                Assert.True(p.x >= -6 && p.x <= 6 && p.z >= -4 && p.z <= 4 && p.y == 1, p.ToString());
                // Only the first dynamite gets the resting cookie placed 1 unit along +x, so its
                // explosion must push the cookie toward +x.
                if (first != null) continue;
                first = d;
                level.cookie.transform.position = p + new Vector3(1, 0, 0);
                Body(level.cookie).velocity = Vector3.zero;
            }
            // The effects are checked once, on the first frame the first dynamite is gone: the
            // camera zooms and an unparented explosion plays its child 1 particle.
            if (first == null || exploded || !Gone(first)) continue;
            exploded = true;
            Assert.True(Body(level.cookie).velocity.x > 0);
            Assert.True(level.cameraAnimator.GetBool("Zooming"));
            Assert.Contains(Live("Explosion"), e => e.transform.parent == null && e.transform.GetChild(1).GetComponent<ParticleSystem>().isPlaying);
        }
        Assert.True(exploded);
        Assert.Equal(7, dropped.Count);
        Assert.Empty(Live("Dynamite"));
        Assert.Empty(Live("Explosion"));
    }

    [Fact]
    public void RestartResetsTheRoundAndRebuildsALaunchingStation()
    {
        Level.Run(0.1f);
        Vector3 cookieStart = level.cookie.transform.position;
        level.Drag(Vector3.zero, new Vector3(3, 0, 0));
        Level.Contact(Cupcake(0), level.walls[0]);
        Level.Contact(Cupcake(1), level.classic, "OnTriggerEnter");
        Level.Run(1.5f);
        // The paused time scale and the rate of 2 are set so the restart below can be seen to undo
        // them.
        Time.timeScale = 0;
        level.rate.setRate(2);
        int clients = level.spawner.transform.childCount;

        // Turning the root off and on resets the round: the cookie goes back to its start, the
        // time scale to 1 and the slider to 7, one more client arrives after a frame, three
        // cupcakes sit at x -1.5, 0 and 1.5, and combos count from 1 again.
        level.root.SetActive(false);
        level.root.SetActive(true);
        Assert.Equal(cookieStart, level.cookie.transform.position);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(7, level.slider.value);
        Level.Run(Level.Frame);
        Assert.Equal(clients + 1, level.spawner.transform.childCount);
        Assert.Equal(new[] { -1.5f, 0, 1.5f }, Enumerable.Range(0, 3).Select(i => Cupcake(i).transform.localPosition.x).OrderBy(x => x));
        Level.Contact(Cupcake(0), level.walls[0]);
        Assert.Equal("1", level.comboText.text);

        // A second restart must still leave three cupcakes on the station.
        level.root.SetActive(false);
        level.root.SetActive(true);
        Level.Run(Level.Frame);
        Assert.Equal(3, level.station.transform.childCount);
    }

    [Fact]
    public void SaveDataLoadsTheShippedFileAndSavesToIt()
    {
        // The saved level starts at 0; after saving 3, a fresh Load reads 3, and it is saved back
        // to 0 for later runs.
        Assert.Equal(0, data.Instance.currentLevel);
        data.Instance.currentLevel = 3;
        data.Instance.Save();
        Assert.Equal(3, data.Load().currentLevel);
        data.Instance.currentLevel = 0;
        data.Instance.Save();
        string folder = Directory.GetCurrentDirectory();
        // Loading with the temp folder as the current directory must still give 0, and finally
        // restores the folder so later tests load from the usual place.
        Directory.SetCurrentDirectory(Path.GetTempPath());
        try
        {
            Assert.Equal(0, data.Load().currentLevel);
        }
        finally
        {
            Directory.SetCurrentDirectory(folder);
        }
    }
}
