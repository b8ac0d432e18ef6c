using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SpawnerTests
{
    static drone Drone(string name) => GameObject.Find(name)?.GetComponent<drone>();

    [Fact]
    public void StartMakesDronesAndHuntersAimedAtThem()
    {
        Scene.Build();
        Scene.Run(1);
        for (int i = 1; i <= 3; i++)
            Assert.Equal(Drone("Drone " + i).transform, Drone("Other Drone " + i).target);
        Assert.Equal(7, UnityEngine.Object.FindObjectsOfType<drone>().Select(d => d.transform.position.x).Distinct().Count());
        Assert.Null(Drone("Drone 4"));
    }
}
