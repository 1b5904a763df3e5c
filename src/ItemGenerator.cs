/*
 * Spawns pickups ahead of the rising camera: while the spawn height yOffset is below a point half
 * a view-height over the view's top, it places either a powerup at a random x with a wide gap or,
 * in flight mode, a coin that drifts sideways with a 3-unit gap. A repeating invoke polls this
 * check, restarted by OnEnable and by SetIsFlying, which also moves yOffset just above the view.
 */
using UnityEngine;

public class ItemGenerator : MonoBehaviour {

    public GameObject prefabPowerup;

    public GameObject prefabCoin;


    private float yOffset;

    private float lastXOffset;

    // Flag for whether ir generate powerups or flying coins

    private bool flying;

    private float leftSide;

    private float rightSide;

    private void GenerateItemsIfNeeded()
    {
        float topSide = Camera.main.ViewportToWorldPoint(Vector3.one).y + Camera.main.orthographicSize;


        while (topSide > yOffset)
        {
            if (flying)
            {
                GenerateFlightModeItem();
            }
            else
            {
                GenerateItem();
            }
        }
    }

    private void GenerateItem()
    {
        // Generate Powerup
        float x = Random.Range(leftSide, rightSide);

        // Generate random powerup

        Instantiate(prefabPowerup, new Vector3(x, yOffset, 0), prefabPowerup.transform.rotation);

        // The int overload of Random.Range excludes 24, giving 15 to 23, so gaps run from 22.5 to
        // 34.5 units.
        yOffset += Random.Range(15, 24) * 1.5f;
    }

    private void GenerateFlightModeItem()
    {
        // The int overload yields -1, 0 or 1, so coins wander by at most one unit per step and are
        // clamped inside the side margins.
        lastXOffset += Random.Range(-1, 2);

        lastXOffset = Mathf.Clamp(lastXOffset, leftSide, rightSide);

        Instantiate(prefabCoin, new Vector3(lastXOffset, yOffset, 0), prefabCoin.transform.rotation);

        yOffset += 3;
    }



    public void SetIsFlying(bool flying)
    {
        // On change flip between Update with powerups and coins

        this.flying = flying;

        float topSide = Camera.main.ViewportToWorldPoint(Vector3.one).y;

        yOffset = topSide + Random.Range(10, 15);

        GenerateItemsIfNeeded();

        CancelInvoke();

        InvokeRepeating("GenerateItemsIfNeeded", 0, flying ? 0.1f : 0.2f);
    }



	
    // Called when enabled -- So that when return from menu, need to regenerate items
    public void OnEnable()
    {
        float width = 1;

        // With width 1 each side is pulled in by 0.5, mirroring the right edge's x for the left
        // bound.
        leftSide = -Camera.main.ViewportToWorldPoint(Vector3.one).x + width / 2;

        rightSide = Camera.main.ViewportToWorldPoint(Vector3.one).x - width / 2;

        CancelInvoke();

        InvokeRepeating("GenerateItemsIfNeeded", 0, 0.2f);
    }
}
