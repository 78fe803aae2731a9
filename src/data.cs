using Newtonsoft.Json;
using System.IO;

/// <summary>
/// Save data stored as JSON in object.txt under the working directory.
/// </summary>
public class data
{
    public int currentLevel;
    private static data instance;
    public static data Instance
    {
        get
        {
            // Loaded lazily on first access; with no save file yet it starts from the defaults.
            if (instance == null)
            {
                instance = Load();
            }
            return instance;
        }
    }
    public void Save()
    {
        string json = JsonConvert.SerializeObject(this);

        // Overwrites the whole file each time.
        File.WriteAllText("object.txt", json);
    }

    public static data Load()
    {
        if (!File.Exists("object.txt")) return new data();
        string json = File.ReadAllText("object.txt");

        return JsonConvert.DeserializeObject<data>(json);
    }
}
