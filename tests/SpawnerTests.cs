/*
 * Tests a drone spawner scene with xUnit. Each test rebuilds the scene, advances it, alters
 * drones, bullets or the player, and then finds objects by name to check names, targets and the
 * children under "Spawner". The scene objects are looked up globally, so tests run one at a time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Look
{
    public static drone Drone(string name) => GameObject.Find(name)?.GetComponent<drone>();
    /// <summary>
    /// Only direct children of "Spawner" whose name matches exactly are returned.
    /// </summary>
    public static Transform[] Spawned(string name) => GameObject.Find("Spawner").transform.Cast<Transform>().Where(t => t.name == name).ToArray();
}

public class SpawnerTests
{
    [Fact]
    public void StartMakesDronesAndHuntersAimedAtThem()
    {
        Scene.Build();
        Scene.Run(1);
        for (int i = 1; i <= 3; i++)
            Assert.Equal(Look.Drone("Drone " + i).transform, Look.Drone("Other Drone " + i).target);
        // All seven drone components present after one run must sit at different x positions.
        Assert.Equal(7, Object.FindObjectsOfType<drone>().Select(d => d.transform.position.x).Distinct().Count());
        Assert.Null(Look.Drone("Drone 4"));
    }

    [Fact]
    public void LostDronesAreReplacedWithTheNextNumber()
    {
        Scene.Build();
        Scene.Run(1);
        // Both drones are moved to far-off positions, and the next run must remove them.
        Look.Drone("Drone 2").transform.position = new Vector3(600, 50, 0);
        Look.Drone("Giga Drone").transform.position = new Vector3(0, -20, 0);
        Scene.Run(1);
        Assert.Null(Look.Drone("Drone 2"));
        Assert.Null(Look.Drone("Giga Drone"));
        Assert.NotNull(Look.Drone("Drone 4"));
        // The hunter created along with "Drone 4" must be aimed at a drone numbered in the same
        // way.
        Assert.StartsWith("Drone ", Look.Drone("Other Drone 4").target.name);
    }

    [Fact]
    public void WreckBreaksIntoDebrisThatGoesOnceFarFromThePlayer()
    {
        player p = Scene.Build();
        Scene.Run(1);
        drone[] wrecks = { Look.Drone("Drone 1"), Look.Drone("Other Drone 1") };
        wrecks[0].transform.position = new Vector3(5, 30, 5);
        wrecks[1].transform.position = new Vector3(-5, 30, 5);
        wrecks[0].thrust = wrecks[1].thrust = 0.4f;
        Scene.Run(1);
        Vector3[] velocities = wrecks.Select(w => w.GetComponent<Rigidbody>().velocity).ToArray();
        Transform[] debris = Look.Spawned("Debris");
        Assert.Equal(10, debris.Length);
        // Every debris piece must share the velocity of one of the two wrecks, read after the run.
        Assert.All(debris, d => Assert.Contains(d.GetComponent<Rigidbody>().velocity, velocities));
        Assert.Null(Look.Drone("Other Drone 1"));
        Assert.NotNull(Look.Drone("Drone 4"));
        Assert.NotNull(Look.Drone("Other Drone 4"));

        Scene.Hold("fire");
        Scene.Run(1);
        // The bullet is moved below the scene, and the next run must remove it while leaving the
        // debris.
        Look.Spawned("Bullet(Clone)")[0].position = new Vector3(0, -11, 0);
        Scene.Run(1);
        Assert.Empty(Look.Spawned("Bullet(Clone)"));
        Assert.Equal(10, Look.Spawned("Debris").Length);
        // Moving the player far away is what lets the debris be removed.
        p.transform.position = new Vector3(100, 1, 100);
        Scene.Run(1);
        Assert.Empty(Look.Spawned("Debris"));
    }
}
