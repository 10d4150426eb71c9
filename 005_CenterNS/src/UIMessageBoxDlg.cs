/*
 * A reusable prompt with a title, a status line, and either two choice buttons or one done button,
 * all wired to click handlers in the constructor by fixed child names. A Show call picks the
 * button set, fills the texts, stores the callback and parameter, and activates the box. A click
 * hides this box and every common dialog, then passes one shared AsyncResult to the callback, with
 * ResultCode 0 for the first or done button and 1 for the second.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 通用消息提示框
/// </summary>
public class UIMessageBoxDlg
{
    public Text   TxTitle;
    public Text   TxStatus;
    public Text   TxBt0;
    public Text   TxBt1;
    public Text   TxBtDone;

    protected GameObject bt0GO;
    protected GameObject bt1GO;
    protected GameObject btDoneGO;

    public GameObject Obj = null;

    /// <summary>
    /// One AsyncResult is reused for every response, so a callback that keeps it will see Param and
    /// ResultCode overwritten by the next show or click.
    /// </summary>
    protected AsyncResult _ar = new AsyncResult(0, null);
    protected System.Action<AsyncResult> _onResponse = null;


    public UIMessageBoxDlg(Transform obj)
    {
        Obj         = obj.gameObject;
        // Every named child must exist; if one is missing, the constructor fails at that lookup.
        TxTitle     = obj.Find("TX_Title").GetComponent<Text>();
        TxStatus    = obj.Find("TX_Status").GetComponent<Text>();
        
        bt0GO       = obj.Find("BT_Button0").gameObject;
        bt1GO       = obj.Find("BT_Button1").gameObject;
        btDoneGO    = obj.Find("BT_ButtonDone").gameObject;

        Button bt   = btDoneGO.GetComponent<Button>();
        bt.onClick.AddListener(OnBtButtonDone);
        TxBtDone = bt.transform.Find("Text").GetComponent<Text>();
        
        bt = bt0GO.GetComponent<Button>();
        bt.onClick.AddListener(OnBtButton0);
        TxBt0 = bt.transform.Find("Text").GetComponent<Text>();

        bt = bt1GO.GetComponent<Button>();
        bt.onClick.AddListener(OnBtButton1);
        TxBt1 = bt.transform.Find("Text").GetComponent<Text>();
    }

    /// <summary>
    /// 显示一个
    /// </summary>
    public void ShowYesNo(string title, string status, string bt0, string bt1, System.Action<AsyncResult> onResponse, object param)
    {
        bt0GO.SetActive(true);
        bt1GO.SetActive(true);
        btDoneGO.SetActive(false);
        // Calling ToString on these arguments means a null argument throws here instead of showing
        // empty text.
        TxTitle.text    = title.ToString();
        TxStatus.text   = status.ToString();
        TxBt0.text      = bt0.ToString();
        TxBt1.text      = bt1.ToString();
        _onResponse     = onResponse;
        _ar.Param       = param;
        if ( !Obj.activeSelf )
            Obj.SetActive(true);
    }

    public void ShowDone(string title, string status, string btDone, System.Action<AsyncResult> onResponse, object param)
    {
        bt0GO.SetActive(false);
        bt1GO.SetActive(false);
        btDoneGO.SetActive(true);
        TxTitle.text    = title.ToString();
        TxStatus.text   = status.ToString();
        TxBtDone.text   = btDone.ToString();
        _onResponse     = onResponse;
        _ar.Param       = param;
        if ( !Obj.activeSelf )
            Obj.SetActive(true);
    }

    void OnBtButton0()
    {
        if ( Obj.activeSelf )
            Obj.SetActive(false);
        // HideAll closes the waiting and shop boxes too. Because it runs before the callback, any
        // dialog the callback opens stays on screen.
        Center.View.CommonPanel.HideAll();
        if (_onResponse != null)
        {
            // The callback is cleared before the call, so a second click without a new Show reports
            // nothing and a box that the callback opens keeps its own callback.
            System.Action<AsyncResult> onResponse = _onResponse;
            _onResponse = null;
            _ar.ResultCode = 0;
            onResponse(_ar);
        }
    }

    void OnBtButton1()
    {
        if ( Obj.gameObject.activeSelf )
            Obj.gameObject.SetActive(false);
        Center.View.CommonPanel.HideAll();
        if (_onResponse != null)
        {
            System.Action<AsyncResult> onResponse = _onResponse;
            _onResponse = null;
            // The second button is the only one that reports 1; both the first button and the done
            // button report 0.
            _ar.ResultCode = 1;
            onResponse(_ar);
        }
    }

    void OnBtButtonDone()
    {
        if ( Obj.gameObject.activeSelf )
            Obj.gameObject.SetActive(false);
        Center.View.CommonPanel.HideAll();
        if (_onResponse != null)
        {
            System.Action<AsyncResult> onResponse = _onResponse;
            _onResponse = null;
            _ar.ResultCode = 0;
            onResponse(_ar);
        }
    }
}
