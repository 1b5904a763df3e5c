/*
 * Counts what this object's trigger touches. A collider tagged Coin adds to the coin count, and
 * any other trigger counts as one power-up item. Each pickup plays a sound, spawns an effect at
 * the item for one second and removes the item. Five power-up items reset the count and raise a
 * switch to flying mode. One-time tutorials are shown through flags kept in the player session.
 */
using UnityEngine;
using BRIREVAN.Events;

public class ItemDetector : MonoBehaviour {
    public const int AMOUNT_TO_POWERUP = 5;

    private int powerUpCount;
    private int coinCount;
    public GameObject collectFxPrefab;

    public void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Coin")) {
            SoundManager.PlaySound("Coin");
            coinCount++;
        } else {
            SoundManager.PlaySound("EagleCollect");
            AddPowerUpItem(1);
        }

        // The effect takes its rotation from the prefab itself, not from the collected item.
        var fxObj = (GameObject)Instantiate(collectFxPrefab, other.transform.position, collectFxPrefab.transform.rotation);
        other.gameObject.transform.DestroyAll();
        Destroy(fxObj, 1f);
    }

    private void AddPowerUpItem(int amount) {
        // This check runs before the count goes up, so the tutorial shows on the first power-up
        // item ever collected, and the session flag keeps it from showing again.
        CheckShowPowerupTutorial();
        powerUpCount += amount;
        EventManager.Instance.Raise(new PowerupCountEvent(powerUpCount));
        CheckIsPoweredUp();
    }

    private void CheckShowPowerupTutorial() {
        if (!PlayerSession.Instance.Info.tutorialPowerupShown) {
            PlayerSession.Instance.Info.tutorialPowerupShown = true;
            LevelManager.DisplayPowerupTutorial();
        }
    }

    private void CheckIsPoweredUp() {
        if (powerUpCount >= AMOUNT_TO_POWERUP) {
            powerUpCount = 0;
            EventManager.Instance.Raise(new ModeChangeEvent(Mode.FLYING));
            // The event is raised again after the reset so listeners see the count go back to 0.
            EventManager.Instance.Raise(new PowerupCountEvent(powerUpCount));
            CheckShowEageModeTutorial();
        }
    }


    private void CheckShowEageModeTutorial() {
        if (!PlayerSession.Instance.Info.tutorialEagleModeShown) {
            PlayerSession.Instance.Info.tutorialEagleModeShown = true;
            LevelManager.DisplayEagleModeTutorial();
        }
    }

    public int GetCoinCount() {
        return coinCount;
    }
}
