/*
 * Drives a first-person character. Update handles mouse look, jumping and shooting, and
 * FixedUpdate adds WASD movement straight to the Rigidbody's velocity. The collision callbacks
 * maintain contacts, which both methods read to pick ground or air drag and speed and to allow
 * jumps.
 */
using UnityEngine;

public class player : MonoBehaviour
{
    public Transform cam;

    Rigidbody rb;

    public float sensitivity;
    public float moveSpeed;
    public float jumpVelocity;
    public float airMoveSpeed;
    public float groundDrag;
    public float airDrag;

    /// <summary>
    /// contacts counts the colliders currently touching the player. Any count above zero counts as
    /// grounded, walls included.
    /// </summary>
    int contacts;
    float xrot;

    public GameObject bullet;


    public PhysicMaterial physmat;
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        Cursor.lockState = CursorLockMode.Locked;
    }



    // Update is called once per frame
    void Update()
    {
        // Mouse look is read every frame, so each frame's mouse delta is applied once.
        float mouseX = Input.GetAxis("Mouse X") * sensitivity * Time.deltaTime;
        float mouseY = -Input.GetAxis("Mouse Y") * sensitivity * Time.deltaTime;
        xrot += mouseY;
        // Pitch stays on the camera and is limited to straight up or down, while yaw turns the
        // whole body.
        xrot = Mathf.Clamp(xrot, -90, 90);

        cam.localRotation = Quaternion.Euler(xrot, 0, 0);
        transform.Rotate(Vector3.up * mouseX);

        if (contacts > 0)
        {
            rb.drag = groundDrag;
            if (Input.GetKeyDown("space"))
            {
                // Replaces vertical speed and keeps horizontal speed. GetKeyDown is read in Update
                // because it is true for only one frame.
                rb.velocity = new Vector3(rb.velocity.x, jumpVelocity, rb.velocity.z);
            }
        }
        else
        {
            rb.drag = airDrag;
        }

        if (Input.GetMouseButtonDown(0))
        {
            GameObject bul = Instantiate(bullet);

            // Shots go under Spawner, which culls them out of bounds, and start one unit ahead of
            // the camera at 50 units/s.
            bul.transform.SetParent(GameObject.Find("Spawner").transform);
            bul.transform.position = cam.position + cam.forward;
            bul.GetComponent<Rigidbody>().velocity = cam.forward * 50;
        }
    }



    public void FixedUpdate()
    {
        


        Vector3 toAdd = new Vector3();
        if (Input.GetKey("w"))
        {
            toAdd += transform.forward;
        }
        if (Input.GetKey("s"))
        {
            toAdd -= transform.forward;
        }
        if (Input.GetKey("d"))
        {
            toAdd += transform.right;
        }
        if (Input.GetKey("a"))
        {
            toAdd -= transform.right;
        }





        
        if(toAdd.magnitude != 0)
        {
            // Normalizing keeps diagonal input as fast as straight input. Opposite keys cancel to
            // zero and skip this block.
            toAdd.Normalize();
            if(contacts > 0)
            {
                toAdd *= moveSpeed * Time.deltaTime;
            }
            else
            {
                toAdd *= airMoveSpeed * Time.deltaTime;
            }
            rb.velocity += toAdd;
        }
        

        // Bounciness is set on the material object itself, so every collider that shares it is
        // affected.
        if (rb.velocity.magnitude > 10)
        {
            physmat.bounciness = 1;
        }
        else
        {
            physmat.bounciness = 0;
        }
    }


    /// <summary>
    /// A collision that starts with no matching exit would leave contacts permanently above zero.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        contacts += 1;
    }


    private void OnCollisionExit(Collision collision)
    {
        contacts -= 1;
    }


}
