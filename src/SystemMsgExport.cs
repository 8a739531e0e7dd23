/*
 * Keeps one lazily created UIParams instance, reached through Params.GetParamsInstance, as a
 * shared holder for values and a close callback.
 */
using System;

public class Params
{
    public static UIParams _uiParams;

    public static UIParams GetParamsInstance()
    {
        // Created on first call. Because the field is public, setting it to null makes the next
        // call build a fresh instance.
        if (_uiParams == null)
        {
            _uiParams = new UIParams();
        }
        
        return _uiParams;
    }
}

public class UIParams
{
    public float eggPrice;   //记录盈利金额，显示在界面上
    public int pos; //记录砸金蛋的位置
    public int growState;//记录果树的生长状态
    public Action<AppleCollectUICloseType, JSONObject> _closeHandler;
}
