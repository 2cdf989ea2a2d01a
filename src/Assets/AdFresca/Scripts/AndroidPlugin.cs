/*
 * Wraps one Java plugin class in a singleton so C# game code can call its static methods on
 * Android. Each wrapper method packs its arguments into an object array and forwards them through
 * Unity's AndroidJavaClass.CallStatic. Where the Java side returns something, the wrapper reads it
 * back. The only C# state is the class handle, bound once in the constructor and shared by every
 * call. GetAvailableRewardItems is the one method that does more than forward: it walks a returned
 * Java list and wraps each element.
 */
namespace AdFresca
{
    public class AndroidPlugin
    {
        /// <summary>
        /// AndroidJavaClass resolves the class by its fully qualified name, so this works only on
        /// an Android player where that class is present.
        /// </summary>
        public AndroidPlugin()
        {
            this.pluginClass = new UnityEngine.AndroidJavaClass("com.adfresca.unity.AdFrescaPlugin");
        }
        /// <summary>
        /// The wrapper, and with it the Java class binding, is created on the first read of this
        /// property; every later read returns the same object.
        /// </summary>
        public static AdFresca.AndroidPlugin Instance
        {
            get
            {
                if (AdFresca.AndroidPlugin._instance == null)
                {
                    AdFresca.AndroidPlugin._instance = new AdFresca.AndroidPlugin();
                }
                return AdFresca.AndroidPlugin._instance;
            }
        }
        public void Init(System.String apiKey)
        {
            this.pluginClass.CallStatic("init", new System.Object[]{apiKey});
        }
        public void SetGCMSenderId(System.String gcmSenderId)
        {
            this.pluginClass.CallStatic("setGCMSenderId", new System.Object[]{gcmSenderId});
        }
        public void SetGCMPushRegistrationIdentifier(System.String pushRegistrationId)
        {
            this.pluginClass.CallStatic("setGCMPushRegistrationIdentifier", new System.Object[]{pushRegistrationId});
        }
        /// <summary>
        /// Calls without arguments pass an empty object array rather than null, so the argument
        /// list handed to CallStatic is always a real array.
        /// </summary>
        public void StartSession()
        {
            this.pluginClass.CallStatic("startSession", new System.Object[0]);
        }
        public void SignIn(System.String userId)
        {
            this.pluginClass.CallStatic("signIn", new System.Object[]{userId});
        }
        /// <summary>
        /// The two SignInAsGuest overloads reach the same Java method name with zero or one
        /// argument, and the argument count decides which Java overload is matched.
        /// </summary>
        public void SignInAsGuest()
        {
            this.pluginClass.CallStatic("signInAsGuest", new System.Object[0]);
        }
        public void SignInAsGuest(System.String userId)
        {
            this.pluginClass.CallStatic("signInAsGuest", new System.Object[]{userId});
        }
        public void SignOut()
        {
            this.pluginClass.CallStatic("signOut", new System.Object[0]);
        }
        /// <summary>
        /// The generic argument tells Unity to convert the Java return value into a C# string.
        /// </summary>
        public System.String GetSignedUserId()
        {
            return ((System.String)this.pluginClass.CallStatic<System.String>("getSignedUserId", new System.Object[0]));
        }
        /// <summary>
        /// The Int32 is boxed and reaches the Java side as an int.
        /// </summary>
        public void Load(System.Int32 eventIndex)
        {
            this.pluginClass.CallStatic("load", new System.Object[]{eventIndex});
        }
        public void Show()
        {
            this.pluginClass.CallStatic("show", new System.Object[0]);
        }
        /// <summary>
        /// The Java method called here is isDefaultViewVisible, not a name matching this wrapper.
        /// </summary>
        public System.Boolean IsVisible()
        {
            return ((System.Boolean)this.pluginClass.CallStatic<System.Boolean>("isDefaultViewVisible", new System.Object[0]));
        }
        public void CloseDefaultView()
        {
            this.pluginClass.CallStatic("closeDefaultView", new System.Object[0]);
        }
        public void CloseDefaultViewWhenVisible()
        {
            this.pluginClass.CallStatic("closeDefaultViewWhenVisible", new System.Object[0]);
        }
        /// <summary>
        /// The count is forwarded to the Java method setInAppPurchaseCount, whose name differs from
        /// this wrapper's.
        /// </summary>
        public void SetNumberOfInAppPurchases(System.Int32 numberOfInAppPurchases)
        {
            this.pluginClass.CallStatic("setInAppPurchaseCount", new System.Object[]{numberOfInAppPurchases});
        }
        /// <summary>
        /// All four SetCustomParameter overloads call the same Java name. The boxed C# types (a
        /// string or int key, a long or bool value) decide which Java overload Unity matches, so
        /// changing a parameter type here changes which Java method is reached.
        /// </summary>
        public void SetCustomParameter(System.String key, System.Int64 value)
        {
            this.pluginClass.CallStatic("setCustomParameter", new System.Object[]{key, value});
        }
        public void SetCustomParameter(System.String key, System.Boolean value)
        {
            this.pluginClass.CallStatic("setCustomParameter", new System.Object[]{key, value});
        }
        /// <summary>
        /// The amount is boxed as Int64, so it matches a Java overload taking a long.
        /// </summary>
        public void IncrCustomParameter(System.String key, System.Int64 amount)
        {
            this.pluginClass.CallStatic("incrCustomParameter", new System.Object[]{key, amount});
        }
        public void SetCustomParameter(System.Int32 index, System.Int64 value)
        {
            this.pluginClass.CallStatic("setCustomParameter", new System.Object[]{index, value});
        }
        public void SetCustomParameter(System.Int32 index, System.Boolean value)
        {
            this.pluginClass.CallStatic("setCustomParameter", new System.Object[]{index, value});
        }
        public void SetTimeoutInterval(System.Int32 timeoutInterval)
        {
            this.pluginClass.CallStatic("setTimeoutInterval", new System.Object[]{timeoutInterval});
        }
        public void SetPrintTestDeviceId(System.Boolean isPrinting)
        {
            this.pluginClass.CallStatic("setPrintTestDeviceId", new System.Object[]{isPrinting});
        }
        /// <summary>
        /// Reads the id back through the Java method getTestDeviceId.
        /// </summary>
        public System.String TestDeviceId()
        {
            return ((System.String)this.pluginClass.CallStatic<System.String>("getTestDeviceId", new System.Object[0]));
        }
        public void PrintTestDeviceIdByLog()
        {
            this.pluginClass.CallStatic("printTestDeviceIdByLog", new System.Object[0]);
        }
        public void PrintReferrerByLog()
        {
            this.pluginClass.CallStatic("printReferrerByLog", new System.Object[0]);
        }
        public void SetReferrer(System.String referrer)
        {
            this.pluginClass.CallStatic("setReferrer", new System.Object[]{referrer});
        }
        public void CheckRewardItems(System.Boolean isSynchronized)
        {
            this.pluginClass.CallStatic("checkRewardItems", new System.Object[]{isSynchronized});
        }
        /// <summary>
        /// The listener is given only as two strings, a game object name and a method name, and
        /// they are forwarded unchanged; no C# delegate crosses to Java.
        /// </summary>
        public void SetRewardItemListener(System.String GameObjectName, System.String MethodName)
        {
            this.pluginClass.CallStatic("setRewardItemListener", new System.Object[]{GameObjectName, MethodName});
        }
        public void FinishRewardClaim(System.String rewardToken)
        {
            this.pluginClass.CallStatic("finishRewardClaim", new System.Object[]{rewardToken});
        }
        public void SetPromotionListener(System.String GameObjectName, System.String MethodName)
        {
            this.pluginClass.CallStatic("setPromotionListener", new System.Object[]{GameObjectName, MethodName});
        }
        /// <summary>
        /// Copies the Java list into a new C# list. The list's size is read once, then each index
        /// from 0 to size minus one is fetched with get and wrapped in a RewardItem. For example, a
        /// size of 2 yields items for indices 0 and 1; an empty Java list yields an empty C# list.
        /// </summary>
        public System.Collections.Generic.IList<AdFresca.RewardItem> GetAvailableRewardItems()
        {
            System.Collections.Generic.IList<AdFresca.RewardItem> items = new System.Collections.Generic.List<AdFresca.RewardItem>();
            UnityEngine.AndroidJavaObject javaList = this.pluginClass.CallStatic<UnityEngine.AndroidJavaObject>("getAvailableRewardItems", new System.Object[0]);
            for (System.Int32 count = ((System.Int32)javaList.Call<System.Int32>("size", new System.Object[0])), i = 0; i < count; i++)
            {
                UnityEngine.AndroidJavaObject javaItem = javaList.Call<UnityEngine.AndroidJavaObject>("get", new System.Object[]{i});
                // The RewardItem keeps or reads the Java element passed to its constructor; the
                // copy happens inside that type, not here.
                AdFresca.RewardItem item = new AdFresca.RewardItem(javaItem);
                items.Add(item);
            }
            return items;
        }
        public void Cancel()
        {
            this.pluginClass.CallStatic("cancel", new System.Object[0]);
        }
        /// <summary>
        /// The purchase crosses to Java only as its ToString() text, so the Java side depends on
        /// that string form. A null purchase throws NullReferenceException here before any Java
        /// call is made.
        /// </summary>
        public void LogPurchase(AdFresca.Purchase purchase)
        {
            this.pluginClass.CallStatic("logPurchase", new System.Object[]{purchase.ToString()});
        }
        public void CancelPromotionPurchase()
        {
            this.pluginClass.CallStatic("cancelPromotionPurchase", new System.Object[0]);
        }
        public void SetTestMode(System.Boolean enabled)
        {
            this.pluginClass.CallStatic("setTestMode", new System.Object[]{enabled});
        }
        /// <summary>
        /// Set by the Instance getter on first access.
        /// </summary>
        private static AdFresca.AndroidPlugin _instance;
        /// <summary>
        /// Handle to the Java class, assigned once in the constructor and used by every forwarding
        /// method.
        /// </summary>
        private UnityEngine.AndroidJavaClass pluginClass;
    }
}
