/*
 * Keeps two groups of drones alive and cleans up loose objects. Start creates n plain drones and n
 * drones named "Other Drone", each aimed at its paired plain drone, and adds giga to the second
 * list. Each Update replaces at most one drone per list that has left the play area or whose
 * thrust fell below 0.5, turning a crashed drone's children into Debris. It then destroys its own
 * children that are debris far from the player or that are out of bounds. Names matter, since
 * drone fires only when its name contains Other or Giga.
 */
using System.Collections.Generic;
using UnityEngine;

public class spawner : MonoBehaviour
{
    public GameObject prefab;
    public GameObject other;
    public GameObject giga;
    public int n;
    public int n2;

    Transform player;

    List<GameObject> objects = new List<GameObject>();
    List<GameObject> others = new List<GameObject>();
    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.Find("Player").transform;
        for(int i = 0; i < n; i++)
        {
            GameObject obj = Instantiate(prefab);
            // Drones start within ±200 on x and z at heights 40 to 70. Replacements later use ±400
            // and heights 60 to 90.
            obj.transform.position = new Vector3(Random.Range(-200, 200), Random.Range(40, 70), Random.Range(-200, 200));
            obj.name = "Drone " + (i+1);
            obj.SetActive(true);
            objects.Add(obj);



            GameObject o = Instantiate(other);
            o.transform.position = new Vector3(Random.Range(-200, 200), Random.Range(40, 70), Random.Range(-200, 200));
            o.GetComponent<drone>().target = obj.transform;
            o.name = "Other Drone " + (i + 1);
            o.SetActive(true);
            others.Add(o);
        }

        // n and n2 then count every drone spawned into each list, and they number the
        // replacements' names.
        n2 = n;

        // giga is added as is, not instantiated, and when it is replaced the new drone comes from
        // the other prefab.
        others.Add(giga);
    }

    // Update is called once per frame
    public void Update()
    {
        foreach(GameObject obj in objects)
        {
            // Out of bounds means below y = -10 or beyond 510 on x or z.
            if (obj.transform.position.y < -10 || obj.transform.position.x>510 || obj.transform.position.x< -510 || obj.transform.position.z > 510|| obj.transform.position.z < -510)
            {
                Destroy(obj);
                objects.Remove(obj);

                GameObject o = Instantiate(prefab);
                o.SetActive(true);
                objects.Add(o);
                n += 1;

                o.transform.position = new Vector3(Random.Range(-400, 400), Random.Range(60, 90), Random.Range(-400, 400));
                o.name = "Drone " + (n);

                // Continuing a foreach after the list changed would throw, so this break limits
                // each list to one replacement per frame.
                break;
            }
            else if(obj.GetComponent<drone>().thrust < 0.5f)
            {
                // SetParent removes the child from obj, so GetChild(0) reaches every child, props
                // included. Each one becomes Debris under the spawner with mass 1 and the drone's
                // velocity.
                while(obj.transform.childCount > 0)
                {
                    Transform tf = obj.transform.GetChild(0);
                    tf.name = "Debris";
                    tf.SetParent(transform);
                    tf.gameObject.AddComponent<Rigidbody>().mass = 1;
                    tf.gameObject.GetComponent<Rigidbody>().velocity = obj.GetComponent<Rigidbody>().velocity;
                }





                // Other drones aimed at this one then see a null target and switch to Player.
                Destroy(obj);
                objects.Remove(obj);

                GameObject o = Instantiate(prefab);
                o.SetActive(true);
                objects.Add(o);
                n += 1;

                o.transform.position = new Vector3(Random.Range(-400, 400), Random.Range(60, 90), Random.Range(-400, 400));
                o.name = "Drone " + (n);


                break;
            }
        }

        foreach(GameObject o in others)
        {
            if (o.transform.position.y < -10 || o.transform.position.x > 510 || o.transform.position.x < -510 || o.transform.position.z > 510 || o.transform.position.z < -510)
            {
                Destroy(o);
                others.Remove(o);

                GameObject new_o = Instantiate(other);
                new_o.SetActive(true);
                others.Add(new_o);
                n2 += 1;

                new_o.transform.position = new Vector3(Random.Range(-400, 400), Random.Range(60, 90), Random.Range(-400, 400));
                new_o.name = "Other Drone " + (n2);
                // Integer Random.Range excludes the upper bound, so the index is valid while
                // objects is not empty.
                new_o.GetComponent<drone>().target = objects[Random.Range(0, objects.Count)].transform;
                break;
            } else if (o.GetComponent<drone>().thrust < 0.5f)
            {
                while (o.transform.childCount > 0)
                {
                    Transform tf = o.transform.GetChild(0);
                    tf.name = "Debris";
                    tf.SetParent(transform);
                    tf.gameObject.AddComponent<Rigidbody>().mass = 1;
                    tf.gameObject.GetComponent<Rigidbody>().velocity = o.GetComponent<Rigidbody>().velocity;
                }




                Destroy(o);
                others.Remove(o);

                GameObject new_o = Instantiate(other);
                new_o.SetActive(true);
                others.Add(new_o);
                n2 += 1;

                new_o.transform.position = new Vector3(Random.Range(-400, 400), Random.Range(60, 90), Random.Range(-400, 400));
                new_o.name = "Other Drone " + (n2);
                new_o.GetComponent<drone>().target = objects[Random.Range(0, objects.Count)].transform;
                break;
            }
        }


        // Debris more than 50 units from the player is destroyed at once, and any other child,
        // bullets included, only once it is out of bounds.
        foreach(Transform tf in transform)
        {
            if((tf.position-player.position).magnitude > 50 && tf.name == "Debris")
            {
                Destroy(tf.gameObject);
            } 
            else if (tf.position.y < -10 || tf.position.x > 510 || tf.position.x < -510 || tf.position.z > 510 || tf.position.z < -510)
            {
                Destroy(tf.gameObject);
            }
        } 

    } 
}
