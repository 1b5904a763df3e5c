/*
 * Draws a platform with a finger: the first touch point of a stroke places a new prefab instance,
 * later points rotate it toward the finger and report the stretch distance to the platform's
 * Listener, and lifting the finger closes the stroke. Starting a new stroke removes the previous
 * platform if it never became bouncing.
 */
using UnityEngine;
using UEx;

public class PlatformCreator : MonoBehaviour {


    public interface Listener
    {
        void OnDistanceChanged(float distance);
    }


    public GameObject prefab;

    private GameObject currentPlatform;

    private GameObject lastPlatform;

    private Vector3 startPoint;
	

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        if (Input.touchCount > 0)
        {
            TouchPhase phase = Input.GetTouch(0).phase;

            if (phase == TouchPhase.Began || phase == TouchPhase.Moved)
            {
                Vector3 pos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                CreatePlatform(pos.WithZ(0));
            }
            else if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
            {
                EndCreatePlatform();
            }

        } 
	}



    public void CreatePlatform(Vector3 pos)
    {
        // Unity's object-to-bool test is false for a null or destroyed reference, so a new
        // platform starts only on the first point of a stroke.
        if (!currentPlatform)
        {
            // Destroy platform that is too short (not bouncing)

            if (lastPlatform != null && !lastPlatform.GetComponent<Platform>().bouncing)
            {
                Destroy(lastPlatform.gameObject);
            }

            startPoint = pos;

            currentPlatform = (GameObject)Instantiate(prefab, startPoint, Quaternion.identity);

        }

        // Rotate platform
        float angle = MathUtils.CalculateAngle(startPoint, pos);

        currentPlatform.transform.eulerAngles = transform.eulerAngles.WithZ(angle);

        // Update position based on end position
        float distance = Mathf.Abs((startPoint - pos).magnitude);

        currentPlatform.GetComponent<Listener>().OnDistanceChanged(distance);
    }

    private void EndCreatePlatform()
    {
        // Kept so the next stroke can decide whether to destroy it.
        lastPlatform = currentPlatform;

        currentPlatform = null;
    }

}
