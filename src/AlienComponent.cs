/*
 * Makes an enemy that abducts. Contact with an Abductable starts its abduction and finishes it one
 * second later; any other contact gets the ordinary enemy handling.
 */
using UnityEngine;

public class AlienComponent : EnemyComponent {

    public interface Abductable
    {
        void OnAbduction();

        void OnAbducted();
    }


    protected override void OnContact(GameObject other)
    {
        Abductable abductable = other.GetComponent<Abductable>();

        if (abductable == null)
        {
            base.OnContact(other);
            return;
        }

        abductable.OnAbduction();

        // Abducted a second later
        StartCoroutine(CoroutineUtils.DelaySeconds(abductable.OnAbducted, 1f));
    }
}
