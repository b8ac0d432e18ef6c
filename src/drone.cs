/*
 * Flies a quadcopter toward a target by setting four motor throttles, and drones with certain
 * names also fire bullets at it. Each frame Update runs Drone, which picks a base throttle from
 * altitude, ground distance and attitude. It then splits that throttle between the motor pairs to
 * tilt toward the target or brake against it. FixedUpdate clamps the four throttle fields to -1..1
 * and turns them into torque, lift, prop spin and engine sound, and it records altitude for the
 * next Drone call. Hard collisions scale thrust down, and the spawner replaces the drones it
 * tracks once thrust falls below 0.5.
 */
using UnityEngine;

public class drone : MonoBehaviour
{
    public float thrust = 25f;

    /// <summary>
    /// Throttles are written by Drone every frame and clamped and applied in FixedUpdate. The f and
    /// b pairs move opposite each other for one tilt axis, and the r and l pairs for the other.
    /// </summary>
    public float frT;
    public float brT;
    public float flT;
    public float blT;

    /// <summary>
    /// Set in FixedUpdate and read in Drone, so it can lag the real height by up to one physics
    /// step.
    /// </summary>
    public float altitude;



    Rigidbody rb;



    Transform frp;
    Transform flp;
    Transform brp;
    Transform blp;

    public Transform target;

    public GameObject bullet;

    AudioSource audio;

    /// <summary>
    /// Grows with frame time and resets only when a shot is fired, so it keeps growing while the
    /// target is out of range.
    /// </summary>
    float fireTimer;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();

        frp = transform.Find("FR Prop");
        flp = transform.Find("FL Prop");
        brp = transform.Find("BR Prop");
        blp = transform.Find("BL Prop");

        audio = GetComponent<AudioSource>();
        // Starts the engine clip at a random point inside the same 4 to 9 second window that
        // Update loops it in.
        audio.time = Random.Range(4f, 9f);
    }



    void Drone()
    {
        // A target destroyed elsewhere, such as a drone the spawner removes, also compares equal
        // to null in Unity, so the drone then falls back to the object named Player.
        if(target == null)
        {
            target = GameObject.Find("Player").transform;
        }

        fireTimer += Time.deltaTime;
        // The shared fireTimer gates fire: drones named "Other" fire at most every 0.5 s within 20
        // units, "Giga" every 0.2 s within 30 units. Names without either word never fire.
        if (name.Contains("Other") && fireTimer >= 0.5f)
        {
            if ((transform.position - target.position).magnitude < 20)
            {
                GameObject bul = Instantiate(bullet);
                // Bullets go under the object named Spawner, whose Update destroys any of its
                // children that leave the play area.
                bul.transform.SetParent(GameObject.Find("Spawner").transform);
                bul.transform.position = transform.position + 1.5f * (target.position - transform.position).normalized;
                bul.GetComponent<Rigidbody>().velocity = (target.position - transform.position).normalized * 50;
                fireTimer = 0;
            }
        }
        if(name.Contains("Giga") && fireTimer >= 0.2f)
        {
            if ((transform.position - target.position).magnitude < 30)
            {
                GameObject bul = Instantiate(bullet);
                bul.transform.SetParent(GameObject.Find("Spawner").transform);
                bul.transform.position = transform.position + 1.5f * (target.position - transform.position).normalized;
                bul.GetComponent<Rigidbody>().velocity = (target.position - transform.position).normalized * 50;
                fireTimer = 0;
            }
        }

        float angularVelocity = rb.angularVelocity.magnitude;
        // The mixes below turn the offset, velocity and angular velocity by the yaw into the
        // drone's frame: x along its right, y along its forward.
        float yaw = transform.eulerAngles.y / 180 * Mathf.PI;


        Vector3 towards = target.position - transform.position;
        Vector3 vel = rb.velocity;


        Vector2 angVel = new Vector2(rb.angularVelocity.x, rb.angularVelocity.z);
        Vector2 right = new Vector2(transform.right.x, transform.right.z);
        Vector2 forward = new Vector2(transform.forward.x, transform.forward.z);

        Vector2 flatTowards = new Vector2(towards.x, towards.z);

        Vector2 forwardTowards = new Vector2(Mathf.Cos(yaw) * flatTowards.x - Mathf.Sin(yaw) * flatTowards.y, Mathf.Cos(yaw) * flatTowards.y + Mathf.Sin(yaw) * flatTowards.x);

        Vector2 forwardVel = new Vector2(Mathf.Cos(yaw) * vel.x - Mathf.Sin(yaw) * vel.z, Mathf.Cos(yaw) * vel.z + Mathf.Sin(yaw) * vel.x);

        Vector2 forwardAngVel = new Vector2(Mathf.Cos(yaw) * angVel.x - Mathf.Sin(yaw) * angVel.y, Mathf.Cos(yaw) * angVel.y + Mathf.Sin(yaw) * angVel.x);


        // Casts along the drone's own down axis from one unit below its center. dist stays 9999
        // when nothing is hit.
        RaycastHit[] hits = Physics.RaycastAll(new Ray(transform.position - transform.up, -transform.up));
        float dist = 9999;

        float spd = flatTowards.magnitude/5f;

        bool targetBelow = false;
        // The loop stops at the first hit on the target itself, so dist is only the nearest of the
        // hits checked up to that point.
        for (int i = 0; i < hits.Length; i++)
        {
            dist = Mathf.Min(dist, hits[i].distance);
            if (hits[i].transform == target)
            {
                targetBelow = true;
                i = hits.Length;
            }
        }

        // Base throttle is 0.75 at thrust 25. Because it divides by thrust, a damaged drone asks
        // for more throttle, up to the clamp in FixedUpdate.
        float t = 18.75f / thrust;
        float lowSideFactor = 2f;
        float highSideFactor = 1 / 4f;


        // Tilt goals are 0.03 to 0.045. spd is clamped to 1..1.5, so the goal reaches 0.045 once
        // the target is 7.5 units away horizontally. The signs set below point the tilt toward the
        // target.
        float xt = 0.03f * Mathf.Min( Mathf.Max(1,spd),1.5f);
        float zt = 0.03f * Mathf.Min(Mathf.Max(1, spd), 1.5f);


        // At or above one unit below the target, with ground more than one unit away or the target
        // under the ray, the throttle drops to 12.5/thrust, which is 0.5 at thrust 25.
        if (altitude > target.position.y - 1)
        {
            if (dist > 1 || (flatTowards.magnitude < 2 && dist > 1) || targetBelow)
            {
                t = 12.5f / thrust;

            }

        }

        // When the drone is upside down, the lift in FixedUpdate acts along its up axis, so a
        // negative, eightfold throttle pushes toward world up.
        if (Vector3.Dot(Vector3.up, transform.up) < 0)
        {
            t *= -8f;
        }


        // Spinning faster than 1 rad/s doubles the throttle.
        if (angularVelocity > 1)
        {
            t *= 2;
        }

        // At a downward speed of 5, -15/vel.y is 3, so ground closer than 3 units doubles the
        // throttle unless the drone is hovering over the target. When the drone is rising or
        // level, the bound is negative or -infinity and the test never passes.
        if (dist < -15 / rb.velocity.y)
        {
            if (!((flatTowards.magnitude < 2 && dist > 1) || targetBelow))
            {
                t *= 2f;
            }
        }



        if (Vector2.Dot(forward, flatTowards) < 0)
        {
            xt *= -1;
        }

        if (Vector2.Dot(right, flatTowards) > 0)
        {
            zt *= -1;
        }


        // If velocity on an axis already has the same sign as the offset and exceeds a tenth of it
        // (offset 10, speed over 1), the goal flips to lean against the motion and brake.
        if ((forwardVel.x / forwardTowards.x) > 0.1f)
        {
            zt *= -1;
        }
        if ((forwardVel.y / forwardTowards.y) > 0.1f)
        {
            xt *= -1;
        }










        // After both splits each motor holds t times 4, 0.5, 0.5 or 0.0625. At t = 0.5 that gives
        // 2, 0.25, 0.25 and 0.03125, and FixedUpdate clamps the 2 to 1. The mean throttle is then
        // about 0.38, which gives about 9.6 units/s² of lift at thrust 25, or about 11.2 at t =
        // 0.75.
        blT = t;
        flT = t;
        frT = t;
        brT = t;


        // transform.rotation.x is the raw quaternion component, not an angle, and it is compared
        // with the tilt goal minus an angular-velocity damping term.
        if (transform.rotation.x < xt-0.1f*forwardAngVel.x)
        {
            blT *= lowSideFactor;
            brT *= lowSideFactor;

            flT *= highSideFactor;
            frT *= highSideFactor;
        }
        else
        {
            flT *= lowSideFactor;
            frT *= lowSideFactor;

            blT *= highSideFactor;
            brT *= highSideFactor;
        }

        // Same split on the other axis, with the r motors set against the l motors.
        if (transform.rotation.z < zt - 0.1f * forwardAngVel.y)
        {
            blT *= highSideFactor;
            brT *= lowSideFactor;


            flT *= highSideFactor;
            frT *= lowSideFactor;
        }
        else
        {
            brT *= highSideFactor;
            blT *= lowSideFactor;


            frT *= highSideFactor;
            flT *= lowSideFactor;
        }

        // Within 2 units horizontally, and with the target between 1.5 units below and 0.4 units
        // above (towards.y is target minus drone), all motors cut.
        if (flatTowards.magnitude < 2 && Mathf.Abs(towards.y) < 1.5f)
        {
            if (towards.y < 0.4f)
            {
                brT = 0;
                blT = 0;
                frT = 0;
                flT = 0;
            }
        }

        
    }


    // Update is called once per frame
    void Update()
    {
        Drone();

        // Keeps the engine clip looping inside its 4 to 9 second span.
        if(audio.time > 9f)
        {
            audio.time = 4f;
        }
    }


    void FixedUpdate()
    {
        // Drone can leave multiples such as 4t or -8t, so the range is enforced here, just before
        // use.
        blT = Mathf.Clamp(blT, -1, 1);
        flT = Mathf.Clamp(flT, -1, 1);
        frT = Mathf.Clamp(frT, -1, 1);
        brT = Mathf.Clamp(brT, -1, 1);



        // Each motor adds torque about a horizontal diagonal in local space, with its sign set by
        // the motor's position, so uneven throttles tilt the body.
        rb.AddRelativeTorque(new Vector3(1, 0f, -1) * blT * thrust * Time.deltaTime);
        rb.AddRelativeTorque(new Vector3(1, 0f, 1) * brT * thrust * Time.deltaTime);
        rb.AddRelativeTorque(new Vector3(-1, 0f, -1) * flT * thrust * Time.deltaTime);
        rb.AddRelativeTorque(new Vector3(-1, 0f, 1) * frT * thrust * Time.deltaTime);

        // Lift changes velocity directly along local up in proportion to the mean throttle; at
        // full throttle that is thrust units/s².
        rb.velocity += transform.up * Time.deltaTime * thrust * (blT + brT + flT + frT) / 4;



        altitude = transform.position.y;

        
        float f = 70;
        // Props turn 70 degrees per physics step at throttle 1, and backwards when the throttle is
        // negative.
        frp.Rotate(Vector3.up * frT * f);
        flp.Rotate(Vector3.up * flT * f);
        brp.Rotate(Vector3.up * brT * f);
        blp.Rotate(Vector3.up * blT * f);



        // The summed throttle spans -4 to 4, and at zero the pitch is 0.25.
        audio.volume = blT + brT + flT + frT;

        audio.pitch = 0.25f + 0.5f * (blT + brT + flT + frT);
    }

    public void OnCollisionEnter(Collision collision)
    {

        // Only impacts faster than 7 units/s do damage.
        if (collision.relativeVelocity.magnitude > 7)
        {
            Transform ex = transform.Find("Explosion");

            if (collision.collider.gameObject.GetComponent<Rigidbody>())
            {
                // Against a body, f shrinks with its mass and the impact speed. Equal masses at 60
                // units/s give f = 0.5 and halve thrust, while 30 units/s or less at equal mass
                // leaves thrust unchanged.
                float f = (30)*rb.mass / (collision.relativeVelocity.magnitude * collision.collider.gameObject.GetComponent<Rigidbody>().mass);
                if (f < 1)
                {
                    thrust *= f;
                    ex.GetComponent<AudioSource>().Play();
                }

            }
            else
            {
                // Against a collider without a Rigidbody, thrust scales by 7/speed, so a 14
                // units/s hit halves it. Repeated hits compound toward the spawner's 0.5 cutoff.
                thrust *= 7 / collision.relativeVelocity.magnitude;
                ex.GetComponent<AudioSource>().Play();
            }





            
        }

    }








}
