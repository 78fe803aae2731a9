// The start: loads the level and runs its frames, as the engine does, until the end screen shows.
// Meanwhile it plays as a player would, and delivers the contacts that the engine's physics would
// report: the cookie meets a cupcake, the cupcake bounces off walls into a topping zone.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

static class Program
{
    static readonly Dictionary<string, string> shown = new Dictionary<string, string>();
    static readonly Dictionary<GameObject, int> ids = new Dictionary<GameObject, int>();

    static int Main(string[] args)
    {
        UnityEngine.Random.InitState(args.Length > 0 ? int.Parse(args[0]) : 1);
        var level = new Level();
        IEnumerator<int> player = Player(level).GetEnumerator();
        for (int frame = 0; frame < 20000; frame++)
        {
            Engine.Step(Level.Frame);
            player.MoveNext();
            Report(level);
            if (level.endScreen.activeSelf) return 0;
        }
        Console.WriteLine("The round did not end.");
        return 1;
    }

    // Serves the waiting orders in turn, leaving every third one alone and sending one shot
    // into the wrong topping; starts the dynamite rain once.
    static IEnumerable<int> Player(Level level)
    {
        var seen = new HashSet<GameObject>();
        var leftAlone = new HashSet<GameObject>();
        int shots = 0;
        while (true)
        {
            List<Cupcake> wanted = level.donutManager.cupCakeWanted;
            foreach (Cupcake c in wanted.Where(c => seen.Add(c.characterWhoWanted)))
                if (seen.Count % 3 == 0) leftAlone.Add(c.characterWhoWanted);
            // A topping that a left-alone client wants would serve it first, so it waits.
            Cupcake order = wanted.FirstOrDefault(c => !wanted.Any(o => leftAlone.Contains(o.characterWhoWanted) && Chocolate(o) == Chocolate(c)));
            Transform station = level.station.transform;
            if (order == null || station.childCount < 2 || level.cookie.GetComponent<Rigidbody>().velocity.magnitude >= 2)
            {
                yield return 0;
                continue;
            }
            GameObject cupcake = station.GetChild(0).gameObject;
            Vector3 aim = cupcake.transform.position - level.cookie.transform.position;
            level.Drag(Vector3.zero, aim / aim.magnitude * 3);
            for (int i = 0; i < 10; i++) yield return 0;
            Level.Contact(level.cookie, cupcake);
            Level.Contact(cupcake, station.GetChild(1).gameObject);
            for (int wall = 0; wall <= shots % 3; wall++)
            {
                for (int i = 0; i < 15; i++) yield return 0;
                Level.Contact(cupcake, level.walls[wall]);
            }
            bool chocolate = Chocolate(order);
            if (shots++ == 1)
            {
                Say("the shot goes into the wrong topping");
                chocolate = !chocolate;
                level.dynamites.StartEffect();
                Say("dynamite rain starts");
            }
            Level.Contact(cupcake, chocolate ? level.chocolate : level.classic, "OnTriggerEnter");
            for (int i = 0; i < 20; i++) yield return 0;
        }
    }

    // Prints what the game shows, as it changes.
    static void Report(Level level)
    {
        Transform clients = level.spawner.transform;
        Show("clients in the shop", string.Join(" ", Enumerable.Range(0, clients.childCount).Select(i => "#" + Id(clients.GetChild(i).gameObject))));
        Show("orders", string.Join(", ", level.donutManager.cupCakeWanted.Select(c =>
            "#" + Id(c.characterWhoWanted) + (Chocolate(c) ? " chocolate" : " strawberry"))));
        Show("rate", level.slider.value);
        Show("combo", level.comboAnimator.GetBool("Apparition") ? "x" + level.comboText.text : "hidden");
        Show("camera", level.cameraAnimator.GetBool("Zooming") ? level.cameraAnimator.GetBool("Shake") ? "zoomed in, shaking" : "zoomed in" : "still");
        Show("dynamites", Engine.Objects.Count(g => g.activeInHierarchy && g.GetComponent<Dynamite>() != null));
        // The animators play a trigger once and clear it.
        foreach ((Animator animator, string what) in new[] { (level.catHead, "cat head"), (level.nice, "Nice!") })
            if (animator.GetBool("Play"))
            {
                animator.ResetTrigger("Play");
                Say(what);
            }
        Show("end screen", level.endScreen.activeSelf ? "score " + level.score.text + " of 10" : "hidden");
    }

    static bool Chocolate(Cupcake order) => order.cupcakeGameobject.transform.Find("Chocolat").gameObject.activeSelf;

    static int Id(GameObject client)
    {
        if (!ids.ContainsKey(client)) ids[client] = ids.Count + 1;
        return ids[client];
    }

    static void Show(string what, object value)
    {
        if (shown.TryGetValue(what, out string old) && old == value.ToString()) return;
        shown[what] = value.ToString();
        Say(what + ": " + value);
    }

    static void Say(string text) => Console.WriteLine($"{Time.time,6:F2}s  {text}");
}
