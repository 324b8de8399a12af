using UnityEngine;

namespace BrataRen.Framework.Services.Advertising
{
	public class FacebookTestUtil
	{
        public FacebookTestUtil()
        {
        }

        public static void  ToggleFacebookTestMode()
        {
#if UNITY_ANDROID && ! UNITY_EDITOR

            AndroidJavaClass fbHelper = new AndroidJavaClass("com.brataren.framework.ads.FacebookUtil");
            fbHelper.CallStatic("toogleTestMode");
#endif
        }
    }
}
