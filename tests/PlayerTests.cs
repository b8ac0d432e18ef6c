/*
 * Xunit checks of the player script through the example's Scene. Each test builds a fresh scene
 * and runs one frame with the player on the ground. It then holds input for a few frames and
 * asserts on facing, camera pitch, velocity, drag, bullets and bounciness.
 */
using UnityEngine;
using Xunit;

public class PlayerTests
{
    static (player, Rigidbody) Standing()
    {
        player p = Scene.Build();
        Scene.Run(1);
        return (p, p.GetComponent<Rigidbody>());
    }

    [Fact]
    public void MouseTurnsAndKeysPushAlongFacing()
    {
        var (p, rb) = Standing();
        Scene.Hold("mx=45", "my=-5");
        Scene.Run(1);
        // The expected values fit axis × sensitivity × deltaTime degrees: 45 × 100 × 0.02 = 90
        // degrees of yaw, and -5 gives 10 degrees of pitch down.
        Assert.Equal(1, p.transform.forward.x, 3);
        Assert.Equal(-Mathf.Sin(10 * Mathf.Deg2Rad), p.cam.forward.y, 3);
        Scene.Hold("w");
        Scene.Run(1);
        // moveSpeed 40 over one step, then the physics step's drag factor 1 − 5 × 0.02 = 0.9 for
        // the ground drag.
        Assert.Equal(40 * 0.02f * 0.9f, rb.velocity.x, 3);
        Assert.Equal(0, rb.velocity.z, 3);
        p.transform.position = new Vector3(0, 50, 0);
        Scene.Run(2);
        rb.velocity = new Vector3();
        Scene.Run(1);
        // In the air it is airMoveSpeed 10 over one step, scaled by 1 − 0.5 × 0.02 = 0.99 for the
        // air drag.
        Assert.Equal(10 * 0.02f * 0.99f, rb.velocity.x, 3);
    }

    [Fact]
    public void PitchIsHeldAndOppositeKeysCancel()
    {
        var (p, rb) = Standing();
        Scene.Hold("my=50", "w", "s", "a", "d");
        Scene.Run(5);
        // my=50 over five frames would turn far past vertical, but the camera stops looking
        // straight up.
        Assert.Equal(1, p.cam.forward.y, 3);
        Assert.Equal(0, rb.velocity.magnitude);
    }

    [Fact]
    public void SpaceJumpsOnlyWhenTouching()
    {
        var (p, rb) = Standing();
        Scene.Hold("space");
        Scene.Run(1);
        Assert.Equal(6, rb.velocity.y);
        Assert.Equal(5, rb.drag);
        Scene.Hold();
        Scene.Run(10);
        Scene.Hold("space");
        Scene.Run(1);
        // After 10 frames off the ground, space no longer jumps: gravity has brought the 6 m/s
        // down to somewhere inside 0 to 5.
        Assert.InRange(rb.velocity.y, 0, 5);
        Assert.Equal(0.5f, rb.drag);
    }

    [Fact]
    public void FireLaunchesBulletFromCamera()
    {
        var (p, rb) = Standing();
        Scene.Hold("fire", "my=-10");
        Scene.Run(1);
        Transform bullet = Assert.Single(Look.Spawned("Bullet(Clone)"));
        // The bullet starts one unit ahead of the camera along its forward and flies at 50 m/s.
        Assert.Equal(0, (bullet.position - p.cam.position - p.cam.forward).magnitude, 4);
        Assert.Equal(0, (bullet.GetComponent<Rigidbody>().velocity - 50 * p.cam.forward).magnitude, 4);
    }

    [Fact]
    public void FastPlayerBouncesSlowOneStops()
    {
        var (p, rb) = Standing();
        // At -20 m/s the player is expected to turn fully bouncy and rebound above 10 m/s; at -8
        // m/s bounciness drops to 0 and the fall stops dead.
        rb.velocity = new Vector3(0, -20, 0);
        Scene.Run(1);
        Assert.Equal(1, p.physmat.bounciness);
        Assert.True(rb.velocity.y > 10);
        p.transform.position = new Vector3(0, 1, 0);
        rb.velocity = new Vector3(0, -8, 0);
        Scene.Run(1);
        Assert.Equal(0, p.physmat.bounciness);
        Assert.Equal(0, rb.velocity.y);
    }
}
