using UnityEngine;
using System.Collections.Generic;

public class FollowPath : MonoBehaviour {

    public bool destroyAtEndOfPath;


    private List<Vector3> points;

    private float speed;

    private int next;



    public static FollowPath CreateComponent(GameObject obj, List<Vector3> points, float speed)
    {
        FollowPath path = obj.AddComponent<FollowPath>();

        path.points = points;

        path.speed = speed;

        return path;
    }

    void Update()
    {
        // Points are in the enemy's own position space (local to the boss layer for a boss)
        Vector3 target = points[next];

        transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, speed * Time.deltaTime);

        if (transform.localPosition != target)
        {
            return;
        }

        next++;

        // At the end of the path start again, or go
        if (next == points.Count)
        {
            next = 0;

            if (destroyAtEndOfPath)
            {
                Destroy(gameObject);
            }
        }
    }
}
