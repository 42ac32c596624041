using Weldenex;
using UnityEngine;

/// <summary>
/// Once a second, opens the verify panel that a time-limit message asked for during play.
/// </summary>
public class OpenVerifyIDPanel : MonoBehaviour
{
    private float verifyIdTime = 0f;
    public const float CHECK_VerfyID = 1f;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        this.verifyIdTime += Time.deltaTime;

        if (this.verifyIdTime > CHECK_VerfyID)
        {
            this.verifyIdTime = 0f;
            HUnityCallbacks._instance.OpenVerfyIdPanel();
        }
    }
}
