using UnityEngine;

public class BottomBoundings : MonoBehaviour {

    public interface Listener
    {
        void OnOutOfBounds();
    }

    public float checkInterval = 2;


    // Start, not Awake: the spawner may change checkInterval right after adding the component.
    void Start()
    {
        InvokeRepeating("CheckBounds", checkInterval, checkInterval);
    }

    private void CheckBounds()
    {
        float bottom = Camera.main.ViewportToWorldPoint(Vector3.zero).y;

        if (transform.position.y >= bottom)
        {
            return;
        }

        Listener[] listeners = GetComponents<Listener>();

        // Without a listener the object removes itself.
        if (listeners.Length == 0)
        {
            Destroy(gameObject);
            return;
        }

        foreach (Listener listener in listeners)
        {
            listener.OnOutOfBounds();
        }
    }
}
