/*
 * On Awake, reads the device's unique identifier, logs it, and initializes SoomlaTraceback with
 * the app key constant and that identifier as the user ID.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Traceback;

namespace com.velvovik.solitaire
{
    public class SoomlaManager : MonoBehaviour
    {
        const string APP_KEY = "YOUR_SOOMLA_APP_KEY";

        private string userID;

        void Awake()
        {
            userID = SystemInfo.deviceUniqueIdentifier;

            Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>   "+userID);

            SoomlaTraceback.Initialize(APP_KEY,userID);

        }
    }
}
