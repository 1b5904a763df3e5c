using UnityEngine;

public class EnemyComponent : MonoBehaviour {

    public interface Hittable
    {
        void OnEnemyHit(EnemyComponent enemy);

        void OnBounceOffEnemy(EnemyComponent enemy);
    }


    public TmxEnemy.TmxSkinType skinType;


    public static EnemyComponent CreateComponent(GameObject obj, TmxEnemy.TmxSkinType skinType)
    {
        // TYPE3 enemies are aliens, which abduct
        EnemyComponent enemy;

        if (skinType == TmxEnemy.TmxSkinType.TYPE3)
        {
            enemy = obj.AddComponent<AlienComponent>();
        }
        else
        {
            enemy = obj.AddComponent<EnemyComponent>();
        }

        enemy.skinType = skinType;

        return enemy;
    }


    // Start, not Awake: the spawner sets skinType right after adding the component.
    void Start()
    {
        // The first boss ever spawned shows the candidates tutorial
        if (skinType == TmxEnemy.TmxSkinType.BOSS && !PlayerSession.Instance.Info.tutorialCandidatesShown)
        {
            PlayerSession.Instance.Info.tutorialCandidatesShown = true;
            LevelManager.DisplayCandidatesTutorial();
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        OnContact(collision.gameObject);
    }

    void OnTriggerEnter(Collider other)
    {
        OnContact(other.gameObject);
    }

    protected virtual void OnContact(GameObject other)
    {
        Hittable hittable = other.GetComponent<Hittable>();

        if (hittable == null)
        {
            return;
        }

        // A boss is always a hit
        if (skinType == TmxEnemy.TmxSkinType.BOSS)
        {
            hittable.OnEnemyHit(this);
            return;
        }

        // Coming down onto the enemy's top bounces off it, any other contact is a hit
        Rigidbody body = other.GetComponent<Rigidbody>();

        if (body != null && body.velocity.y <= 0 && other.transform.position.y > transform.position.y)
        {
            hittable.OnBounceOffEnemy(this);
        }
        else
        {
            hittable.OnEnemyHit(this);
        }
    }
}
