// The host's part, in place of the Unity editor and player: builds the scene, feeds the input lines
// from standard input, runs the frames of the engine stand-in and prints a report after each line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Scene
{
    // A new scene with a fixed seed, so that a run repeats. Returns the player.
    public static player Build()
    {
        Engine.Reset();
        UnityEngine.Random.InitState(1);

        var ground = new GameObject("Ground");
        ground.transform.position = new Vector3(0, -5, 0);
        // The box is centred at y -5 and 10 tall, so its top face lies at y 0; it spans -510 to
        // 510 in x and z.
        ground.AddComponent<BoxCollider>().size = new Vector3(1020, 10, 1020);

        var bullet = new GameObject("Bullet");
        // As an asset the bullet stays outside the scene: it gets no physics step, no messages,
        // and GameObject.Find skips it, so only copies made by Instantiate fly.
        Engine.Asset(bullet);
        bullet.AddComponent<Rigidbody>();
        bullet.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;

        var body = new GameObject("Player");
        // Centred at y 1 with a box 2 tall, the player's bottom sits exactly on the ground's top
        // face, a gap of 0 that counts as touching from the first step.
        body.transform.position = new Vector3(0, 1, 0);
        body.AddComponent<Rigidbody>();
        var box = body.AddComponent<BoxCollider>();
        box.size = new Vector3(1, 2, 1);
        // The same material object goes to p.physmat below, so a bounciness set through the player
        // is what this collider's contacts use.
        box.material = new PhysicMaterial();
        var cam = new GameObject("Main Camera");
        cam.transform.SetParent(body.transform);
        // With the parent set first, this local offset puts the camera 0.6 above the body's
        // centre, at world y 1.6.
        cam.transform.localPosition = new Vector3(0, 0.6f, 0);
        var p = body.AddComponent<player>();
        p.cam = cam.transform;
        p.bullet = bullet;
        p.physmat = box.material;
        p.sensitivity = 100;
        p.moveSpeed = 40;
        p.airMoveSpeed = 10;
        p.jumpVelocity = 6;
        p.groundDrag = 5;
        p.airDrag = 0.5f;

        var s = new GameObject("Spawner").AddComponent<spawner>();
        s.n = 3;
        // Prefab and other are assets and so inert until copied; giga is not, so it is live and
        // started on the first frame at (30, 8, 40).
        s.prefab = Drone("Drone", bullet, true);
        s.other = Drone("Other Drone", bullet, true);
        s.giga = Drone("Giga Drone", bullet, false);
        s.giga.transform.position = new Vector3(30, 8, 40);
        return p;
    }

    /// <summary>
    /// Instantiate points only fields that refer into the copied hierarchy at the copy, so each
    /// copy of a drone keeps the same bullet asset, which lies outside that hierarchy.
    /// </summary>
    public static GameObject Drone(string name, GameObject bullet, bool asset)
    {
        var g = new GameObject(name);
        if (asset) Engine.Asset(g);
        g.AddComponent<Rigidbody>();
        g.AddComponent<BoxCollider>().size = new Vector3(1, 0.3f, 1);
        // Components are copied member by member, so copies of this drone start with a rotor
        // source already playing, and its time counts up 0.02 a frame.
        g.AddComponent<AudioSource>().Play();
        g.AddComponent<drone>().bullet = bullet;
        foreach (var (part, x, z) in new[] { ("FR Prop", 0.5f, 0.5f), ("FL Prop", -0.5f, 0.5f), ("BR Prop", 0.5f, -0.5f), ("BL Prop", -0.5f, -0.5f), ("Explosion", 0f, 0f) })
        {
            var child = new GameObject(part);
            child.transform.SetParent(g.transform);
            child.transform.localPosition = new Vector3(x, 0.2f, z);
        }
        // Transform.Find matches only a direct child's name, which holds because Explosion is
        // parented straight under the drone.
        g.transform.Find("Explosion").gameObject.AddComponent<AudioSource>();
        return g;
    }

    // One input line's words: w a s d space (keys held), fire (left mouse button held), mx=<v>, my=<v>.
    public static void Hold(params string[] words)
    {
        // Each call starts from nothing, so a key must be repeated on every line to stay held.
        // Input.was is left alone: "fire" on two lines in a row is not a new press, because the
        // previous frame's held set was copied into was.
        Input.held.Clear();
        Input.mouseX = Input.mouseY = 0;
        foreach (string w in words)
        {
            // Invariant culture makes "mx=0.5" read as one half; a word that is not a number
            // throws FormatException.
            if (w.StartsWith("mx=")) Input.mouseX = float.Parse(w.Substring(3), CultureInfo.InvariantCulture);
            else if (w.StartsWith("my=")) Input.mouseY = float.Parse(w.Substring(3), CultureInfo.InvariantCulture);
            else Input.held.Add(w == "fire" ? "mouse 0" : w);
        }
    }

    public static void Run(int frames)
    {
        // Each frame is 0.02 seconds of simulated time, so 50 frames make one second.
        for (int i = 0; i < frames; i++) Engine.Frame();
    }

    public static string Report(player p)
    {
        var rb = p.GetComponent<Rigidbody>();
        string text = $"Player position {p.transform.position} velocity {rb.velocity} forward {p.transform.forward} camera forward {p.cam.forward} bounciness {p.physmat.bounciness}\n";
        foreach (drone d in UnityEngine.Object.FindObjectsOfType<drone>())
        {
            var a = d.GetComponent<AudioSource>();
            // A target that is null or destroyed reads as false through Object's bool conversion
            // and prints "none".
            string target = d.target ? $"{d.target.name} at {(d.target.position - d.transform.position).magnitude:F1}" : "none";
            text += $"{d.name} position {d.transform.position} thrust {d.thrust:F2} target {target} rotor volume {a.volume:F2} pitch {a.pitch:F2} time {a.time:F2}\n";
        }
        // Every child of the Spawner not named Debris is counted as a bullet.
        var children = GameObject.Find("Spawner").transform.Cast<Transform>().ToList();
        int debris = children.Count(t => t.name == "Debris");
        return text + $"Spawner: {children.Count - debris} bullets, {debris} Debris";
    }
}

public static class Program
{
    public static void Main()
    {
        // Vector3.ToString and the F2 formats then print with a point, whatever the machine's
        // culture.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        player p = Scene.Build();
        int frames = 0;
        for (string line; (line = Console.ReadLine()) != null;)
        {
            // The first word is the frame count, the rest are held input: "10 w mx=5" holds w with
            // mouse x 5 for 10 frames.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A blank line runs no frames and prints no report.
            if (words.Length == 0) continue;
            Scene.Hold(words.Skip(1).ToArray());
            // Hold has already run when this throws on a first word that is not an integer, ending
            // the program; zero or a negative count runs no frames but still prints a report.
            int count = int.Parse(words[0]);
            Scene.Run(count);
            frames += count;
            Console.WriteLine($"== {line} (frame {frames})\n{Scene.Report(p)}");
        }
    }
}
