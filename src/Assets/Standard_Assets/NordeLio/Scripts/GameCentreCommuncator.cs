/*
 * Connects a native Game Center authentication call to the message hub. RequestSignature stores
 * the hub in a static field, logs the local user id, makes sure one persistent GameObject with
 * this component exists, and calls the native plugin with that object's name.
 * OnGameCentreAuthenticated receives the reply text, parses it into GameSparks request data, and
 * publishes it asynchronously as a GameCentreConnectMsg. Because the hub is held statically,
 * RequestSignature has to run before any reply is handled.
 */
using GameSparks.Core;
using Happy.Messages;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Crashers
{
    public class GameCentreCommunicator : MonoBehaviour
    {
        [System.Runtime.InteropServices.DllImport("__Internal")]
        static extern void GameCentreExternalAuthentication(string gameObjectName);

        static string current_ID = string.Empty;

        static IHappyMessengerHub MessageHub;

        //properties
        static GameCentreCommunicator mObject;
        /// <summary>
        /// Resolves the instance lazily. It first looks for an existing GameObject named
        /// GameCentreCommunicator. Only if none is found does it create one, mark it
        /// DontDestroyOnLoad so it survives scene loads, and add the component. The name searched
        /// for here and the name sent to the native call come from the same object.
        /// </summary>
        static GameCentreCommunicator Object
        {
            get
            {
                if (mObject == null)
                {
                    GameObject obj = GameObject.Find("GameCentreCommunicator");
                    if (obj)
                        mObject = obj.GetComponent<GameCentreCommunicator>();
                    else
                    {
                        obj = new GameObject("GameCentreCommunicator");
                        DontDestroyOnLoad(obj);
                        mObject = obj.AddComponent<GameCentreCommunicator>();
                    }
                }
                return mObject;
            }
        }

        public static void RequestSignature(IHappyMessengerHub messageHub)
        {
            MessageHub = messageHub;

            // The id is read when the request is made, before the native call starts.
            current_ID = Social.localUser.id;
            Debug.Log("CURRENT USER ID: " + current_ID);

            GameCentreExternalAuthentication(Object.gameObject.name);
        }

        #region Callbacks
        void OnGameCentreAuthenticated(string returned_data)
        {
            Debug.Log("Game Centre callback triggered raw data: " + returned_data);

            // parse data from the returned string
            GSRequestData parsed_auth_data = string.IsNullOrEmpty(returned_data) ? null : new GSRequestData(returned_data);

            // A null or empty reply produces no message, so in that case nothing is published to
            // the hub.
            if (parsed_auth_data != null)
            {
                GameCentreConnectMsg msg = new GameCentreConnectMsg(this, parsed_auth_data);
                // Publishes on the static hub captured by the latest RequestSignature call.
                MessageHub.PublishAsync(msg);
            }
        }
        #endregion Callbacks
    }
}
