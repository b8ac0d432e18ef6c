/*
 * Xunit checks of the drone script, driven through the example's Scene. Each test builds a fresh
 * scene and runs one frame so every script has started before drones are looked up by name. It
 * then places drones, sets velocities, runs a counted number of frames and asserts on thrust, the
 * rotor values frT, flT, brT and blT, sounds, targets and spawned bullets.
 */
using UnityEngine;
using Xunit;

public class DroneTests
{
    static drone Start(string name, float x, float y, float z)
    {
        drone d = Look.Drone(name);
        d.transform.position = new Vector3(x, y, z);
        return d;
    }

    [Fact]
    public void AutopilotSetsRotorsLiftTorquePropsAndSound()
    {
        // Giga Drone is live from Build, so it already aims at the player without being placed.
        Scene.Build();
        Scene.Run(1);
        drone d = Look.Drone("Giga Drone");
        Quaternion prop = d.transform.Find("FR Prop").localRotation;
        Scene.Run(20);
        // The sum is taken one frame before the volume is read, so the test expects the volume to
        // follow the rotor values as they stood before that frame.
        float sum = Mathf.Clamp(d.frT, -1, 1) + Mathf.Clamp(d.flT, -1, 1) + Mathf.Clamp(d.brT, -1, 1) + Mathf.Clamp(d.blT, -1, 1);
        Scene.Run(1);
        var rb = d.GetComponent<Rigidbody>();
        var sound = d.GetComponent<AudioSource>();
        Assert.Equal("Player", d.target.name);
        // -9.81 × 0.4 + 1 = -2.924: a free fall of 0.4 s reaches -3.924 m/s, so the rotors must
        // have held off at least 1 m/s of that.
        Assert.True(rb.velocity.y > -9.81f * 0.4f + 1);
        Assert.NotEqual(0, rb.angularVelocity.magnitude);
        Assert.NotEqual(prop.y, d.transform.Find("FR Prop").localRotation.y);
        Assert.Equal(sum, sound.volume, 4);
        // Volume 1 would give pitch 0.25 + 0.5 = 0.75.
        Assert.Equal(0.25f + 0.5f * sound.volume, sound.pitch, 4);
    }

    [Fact]
    public void AutopilotRules()
    {
        Scene.Build();
        Scene.Run(1);
        // At y 2.2 the drone's bottom is at 2.05, just above the player's head at y 2: a vertical
        // gap of 0.05, beyond the 0.01 contact margin.
        drone d = Start("Drone 1", 0.5f, 2.2f, 0);
        // 8.99 plus two frames of 0.02 is 9.03, yet the test expects the script to bring the time
        // back to between 4 and 4.1.
        d.GetComponent<AudioSource>().time = 8.99f;
        Look.Drone("Drone 2").thrust = 0;
        // Turned 45 degrees and flying along its forward, with the player ahead and to its left, a
        // drone brakes and leans left: front rotors above back ones, right ones above left ones.
        drone turned = Start("Drone 3", -20, 50, -60);
        // Forward is (0.707, 0, 0.707) and right is (0.707, 0, -0.707). The player, at (20, -49,
        // 60) from the drone, lies 56.6 ahead and 28.3 to the left.
        turned.transform.rotation = Quaternion.Euler(0, 45, 0);
        turned.GetComponent<Rigidbody>().velocity = new Vector3(7, 0, 7);
        Scene.Run(2);
        Assert.True(turned.flT > turned.blT && turned.frT > turned.flT);
        Assert.Equal(0, d.frT + d.flT + d.brT + d.blT);
        Assert.InRange(d.GetComponent<AudioSource>().time, 4, 4.1f);
        Assert.Equal("Player", Look.Drone("Other Drone 2").target.name);
    }

    [Fact]
    public void HunterFiresAtItsTargetEveryHalfSecond()
    {
        Scene.Build();
        Scene.Run(1);
        // The hunter is 10 m from its target along x.
        drone target = Start("Drone 1", 0, 50, 100), hunter = Start("Other Drone 1", 10, 50, 100);
        // 1 + 23 = 24 frames is 0.48 s, with no bullet yet; two more frames pass the half-second
        // mark of 25 frames.
        Scene.Run(23);
        Assert.Empty(Look.Spawned("Bullet(Clone)"));
        Scene.Run(2);
        Transform bullet = Assert.Single(Look.Spawned("Bullet(Clone)"));
        Vector3 toward = (target.transform.position - hunter.transform.position).normalized;
        Assert.InRange((bullet.position - hunter.transform.position - 1.5f * toward).magnitude, 0, 1.1f);
        Assert.InRange((bullet.GetComponent<Rigidbody>().velocity - 50 * toward).magnitude, 0, 0.5f);
    }

    [Fact]
    public void FireRangeAndNames()
    {
        Scene.Build();
        Scene.Run(1);
        // Other Drone 1 is 25 m from Drone 1, and Drone 2 is √(0² + 5² + 3²) ≈ 5.8 m from the
        // player. After 40 frames, 0.8 s, none has fired.
        Start("Drone 1", 0, 50, 100);
        Start("Other Drone 1", 25, 50, 100);
        Start("Drone 2", 0, 6, 3);
        Scene.Run(40);
        Assert.Empty(Look.Spawned("Bullet(Clone)"));
        // From here the player is √(7² + 25²) ≈ 26 m away, and Drone 2 about 22 m.
        Start("Giga Drone", 0, 8, 25);
        Scene.Run(11);
        Assert.NotEmpty(Look.Spawned("Bullet(Clone)"));
    }

    [Fact]
    public void FastImpactOnGroundCutsThrustAndPlaysExplosion()
    {
        Scene.Build();
        Scene.Run(1);
        // The drone's bottom is 0.15 above the ground, so at 14 m/s it reaches the ground within
        // one step of 0.28 m. Drone 2 lands at 6 m/s and is expected to keep its thrust of 25.
        drone d = Start("Drone 1", 0, 0.3f, 100);
        d.GetComponent<Rigidbody>().velocity = new Vector3(0, -14, 0);
        Start("Drone 2", 0, 0.2f, 200).GetComponent<Rigidbody>().velocity = new Vector3(0, -6, 0);
        Scene.Run(1);
        Assert.InRange(d.thrust, 12, 13);
        Assert.True(d.transform.Find("Explosion").GetComponent<AudioSource>().isPlaying);
        Assert.Equal(25, Look.Drone("Drone 2").thrust);
    }

    [Fact]
    public void ImpactOnBodyFollowsMassAndSpeed()
    {
        Scene.Build();
        Scene.Run(1);
        // Each pair is 1 m apart with boxes 1 wide, so they touch at once. The first pair closes
        // at 60 m/s, the second at 20 m/s, and only the faster pair loses about half its thrust.
        drone a = Start("Drone 1", 0, 50, 100), b = Start("Drone 2", 1, 50, 100);
        drone c = Start("Drone 3", 0, 50, 200), e = Start("Other Drone 3", 1, 50, 200);
        a.GetComponent<Rigidbody>().velocity = new Vector3(30, 0, 0);
        b.GetComponent<Rigidbody>().velocity = new Vector3(-30, 0, 0);
        c.GetComponent<Rigidbody>().velocity = new Vector3(10, 0, 0);
        e.GetComponent<Rigidbody>().velocity = new Vector3(-10, 0, 0);
        Scene.Run(1);
        Assert.InRange(a.thrust, 12.4f, 12.6f);
        Assert.InRange(b.thrust, 12.4f, 12.6f);
        Assert.Equal(25, c.thrust);
        Assert.Equal(25, e.thrust);
    }
}
