/*
 * A brick platform sizes itself to a width it receives as a PlatformCreator.Listener and bounces
 * anything carrying a Bounceable component. Start picks a prefab for each brick slot.
 * OnDistanceChanged builds a top row and a bottom row one brick shorter. On a hit, the object is
 * frozen and notified. After DELAY_BOUNCE it is launched along the platform's right axis, harder
 * when fewer bricks remain. The bricks are then released and the platform destroys itself a few
 * seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UEx;
using BRIREVAN.Events;

public class Platform : MonoBehaviour, PlatformCreator.Listener {
    private const int SUPER_BOUNCE_BRICKS = 3;
    private const int MAX_BRICKS = 8;
    private const float DELAY_BOUNCE = 0.175f;

    public interface Bounceable {
        void OnPlatformBounce();
        void OnPlatformSuperBounce();
    }

    public GameObject[] prefab;

    [Header ("Bounce fx")]
    public GameObject bounceXSFxPrefab;
    public GameObject bounceSFxPrefab, bounceMFxPrefab;
    public GameObject breakFxPrefab;

    private Vector3 prefabSize; 
    private float width;
    [HideInInspector]
    public bool bouncing;
    private List<GameObject> topBricks = new List<GameObject>();
    private List<GameObject> bottomBricks = new List<GameObject>();
    private int[] indexes = new int[MAX_BRICKS];

    private bool canBounce = true;

    void Start() {
        // All brick prefabs are sized from the first one.
        prefabSize = prefab[0].GetComponent<Renderer>().bounds.extents * 2;
        
        for (int i = 0 ; i < indexes.Length ; i++) {
            // The integer Random.Range leaves out its upper bound. If a pick matches the previous
            // slot it is moved up by one, so with two or more prefabs no two neighbouring slots
            // share a prefab.
            int index = Random.Range(0, prefab.Length-1);
            if (i > 0 && index == indexes[i-1]) {
                index = ++index > prefab.Length-1 ? 0 : index;
            }
            indexes[i] = index;
        }
    }
    void Update() {}

    public void OnCollisionEnter(Collision collision) {
        var bounceable = collision.gameObject.GetComponent<Bounceable>();
        if (bounceable != null) {
            BounceObject(collision.gameObject, collision.contacts[0].point);
        }
    }

    private void BounceObject(GameObject obj, Vector3 contactPoint) {
        // canBounce blocks repeat contacts until DelayNextBounce clears it.
        if (!canBounce) { return; }

        StartCoroutine(DelayNextBounce());

        var rigidBody = obj.GetComponent<Rigidbody>();
        // Making the body kinematic with zero velocity holds the object still until DelayedBounce
        // applies the impulse.
        rigidBody.isKinematic = true;
        rigidBody.velocity = Vector3.zero;

        StartCoroutine(DelayedBounce(obj, contactPoint));
    }

    private GameObject BounceFxPrefab() {
        if (IsSuperBounce()) { return bounceMFxPrefab; }
        // childCount covers both rows. For example, 15 children (8 top, 7 bottom) give the XS
        // effect, 7 children give S, and 3 or fewer give the super-bounce effect.
        return transform.childCount <= MAX_BRICKS-1 ? bounceSFxPrefab : bounceXSFxPrefab;
    }

    private IEnumerator DelayedBounce(GameObject obj, Vector3 contactPoint) {
        bouncing = true;

        float bounceValue = GetBounceValue();
        Vector3 bounce = transform.right.normalized * bounceValue;
        // The sign is flipped so the impulse always points upward, whichever way the platform is
        // turned.
        if (bounce.y < 0) { bounce *= -1f; }

        if (IsSuperBounce()) { 
            obj.GetComponent<Bounceable>().OnPlatformSuperBounce();
        } else {
            obj.GetComponent<Bounceable>().OnPlatformBounce();
        }
        
        if (obj.CompareTag("Player")) {
            // Only the player's estimated peak height goes out with the jump event.
            var atY = obj.GetComponent<Rigidbody>().EstimatedHeightForImpuse(bounce);
            EventManager.Instance.Raise(new JumpEvent(bounce.y, atY));
        }

        yield return new WaitForSeconds(DELAY_BOUNCE);

        var rigidBody = obj.GetComponent<Rigidbody>();
        rigidBody.isKinematic = false;
        rigidBody.AddForce(bounce, ForceMode.Impulse);

        EmitPuffEffectAt(contactPoint);
        // Bricks that were hit are pushed opposite the bounce with a force of magnitude 5.
        BreakPlatform(-bounce.normalized*5f);
    }

    private IEnumerator DelayNextBounce() {
        canBounce = false;
        // The cooldown runs 0.1 s past the delayed launch, so contacts still happening as the
        // object leaves are ignored.
        yield return new WaitForSeconds(DELAY_BOUNCE + 0.1f);
        canBounce = true;
    }

    private bool IsSuperBounce() {
        return transform.childCount <= SUPER_BOUNCE_BRICKS;
    }

    private void EmitPuffEffectAt(Vector3 point) {
        // The effect is moved 0.05 units along the direction from the world origin to the contact
        // point.
        Vector3 pos = point + point.normalized * 0.05f;

        var obj = (GameObject)Instantiate(BounceFxPrefab(), pos, Quaternion.Euler(360f-transform.eulerAngles.z, 90, 0));
        obj.transform.Rotate(obj.transform.forward, 10);

        Destroy(obj, 1f);

        if (!IsSuperBounce()) { return; }

        obj = (GameObject)Instantiate(breakFxPrefab, pos, breakFxPrefab.transform.rotation);
        Destroy(obj, 1f);
    }
        
    private void BreakPlatform(Vector3 impulse) {
        SoundManager.PlayRandomSound("JumpBreakPlatform_V1", "JumpBreakPlatform_V2");
        int count = transform.childCount;
        // Every child must have both Brick and Rigidbody components. All of them stop being
        // kinematic, but only bricks flagged hit receive the impulse.
        for (int i = 0 ; i < count ; i++) {
            var brick = transform.GetChild(i).GetComponent<Brick>();
            var rigidbody = brick.GetComponent<Rigidbody>();
            rigidbody.isKinematic = false;

            if (brick.hit) {
                rigidbody.AddForce(impulse, ForceMode.Impulse);
            }
        }

        StartCoroutine(DestroyPlatform());
    }

    private IEnumerator DestroyPlatform() {
        // Collisions on the bricks switch off 0.2 s after the break, and the platform is destroyed
        // 3 s after that.
        yield return new WaitForSeconds(0.2f);
        int transformChildCount = transform.childCount;
        for (int i = 0 ; i < transformChildCount ; i++) {
            transform.GetChild(i).GetComponent<Rigidbody>().detectCollisions = false;
        }
        yield return new WaitForSeconds(3f);
        Destroy(gameObject);
    }

    private float GetBounceValue() {
        // Fewer bricks give a stronger bounce. For example, 15 children give 15 and 3 children
        // give 27, with a floor of 10.
        return Mathf.Max(10f, 30 - transform.childCount*1f);
    }

    public void OnDistanceChanged(float distance) {
        width = distance;
        UpdateBricksIfNeeded();
    }

    private void UpdateBricksIfNeeded() {
        // The count is floored and limited to MAX_BRICKS. For example, a width of 5.5 with 1-unit
        // bricks gives 5 top bricks and 4 bottom bricks.
        int count = Mathf.Min((int)(width/prefabSize.x), MAX_BRICKS);
        count = Mathf.Clamp(count, 0, MAX_BRICKS);

        // The top row's size decides whether either row needs rebuilding.
        if (count == topBricks.Count) { return; }

        UpdateBrickRowIfNeeded(count, topBricks, Vector2.zero);
        UpdateBrickRowIfNeeded(Mathf.Max(0, count-1), bottomBricks, new Vector2(prefabSize.x/2, prefabSize.y));
    }

    private void UpdateBrickRowIfNeeded(int count, List<GameObject> bricks, Vector2 offset) {
        int children = bricks.Count;
        // Extra bricks are removed from the end of the row and new ones are added after the
        // existing ones, so bricks already placed stay where they are.
        for (int i = children-1 ; i > count-1 ; i--) {
            Destroy(bricks[i]);
            bricks.RemoveAt(i);
        }
        for (int i = children ; i < count ; i++) {
            int index = i;
            if (bricks == bottomBricks) {
                // The bottom row reads the slot indexes from the end, so i = 0 uses slot 7.
                index = Mathf.Abs(MAX_BRICKS - i - 1);
            }
            var obj = Instantiate(prefab[indexes[index]]) as GameObject;
            obj.transform.SetParent(transform);
            // Bricks are laid along local y at brick-length steps. The bottom row's offset moves
            // it half a brick along y and one brick height along x.
            obj.transform.localPosition = new Vector3(offset.y, (i+0.5f) * prefabSize.x + offset.x, 0);
            obj.transform.localRotation = Quaternion.Euler(180, 0, 90f);
            bricks.Add(obj);
        }
    }
}
