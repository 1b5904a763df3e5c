using UnityEngine;
using UnityEngine.UI;

public class Badge : MonoBehaviour
{
    public Text textBadge;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void setBadgeNumber(int number)
    {
        textBadge.text = string.Format("{0}",number);
        // Any count of zero or below hides the whole badge, but the text is still updated first.
        this.gameObject.SetActive(number > 0);
    }
}
