/*
 * Receives the AnyThinkAds SDK's init result and only logs success or failure.
 */
using AnyThinkAds.Api;
public class SDKResult:ATSDKInitListener{
    public void initFail(string message){
         UnityEngine.Debug.Log ("初始化失败！");
    }


   public void initSuccess(){
        UnityEngine.Debug.Log ("初始化成功！");
   }
}
