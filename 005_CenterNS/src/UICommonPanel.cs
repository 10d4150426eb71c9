/*
 * Holds the shared waiting, message and shop message dialogs. Each one is built from a child of
 * the given transform with a matching name and is left null if that child is absent. The show
 * helpers forward straight to their dialog. Turning the waiting dialog on first hides every
 * dialog, so it appears alone, and the message dialogs call HideAll themselves when a button is
 * pressed.
 */
using UnityEngine;

/// <summary>
/// 公共面板（包含等待对话框等等）
/// </summary>
public class UICommonPanel
{
    /// <summary>
    /// 等待对话框
    /// </summary>
    public UIWaittingDlg WaittingDlg = null;

    public UIMessageBoxDlg MessageBoxDlg = null;

    public UIShopMessageBoxDlg ShopMessageBoxDlg = null;

    private GameObject Obj = null;

    public UICommonPanel(Transform obj)
    {
        Obj = obj.gameObject;

        Transform waittingT = obj.Find("WaittingDlg");
        if (waittingT != null)
            WaittingDlg = new UIWaittingDlg(waittingT);

        Transform messageBoxT = obj.Find("MessageBoxDlg");
        if (messageBoxT != null)
            MessageBoxDlg = new UIMessageBoxDlg(messageBoxT);

        Transform shopMessageBoxT = obj.Find("ShopMessageBoxDlg");
        if (shopMessageBoxT != null)
            ShopMessageBoxDlg = new UIShopMessageBoxDlg(shopMessageBoxT);
    }

    public void ToggleWaittingDlg(bool on, string status = "")
    {
        // The show helpers do not check for null, so they need the matching child to have been
        // found in the constructor.
        if (on)
        {
            HideAll();
            WaittingDlg.Show(status);
        }
        else
        {
            // Turning it off hides only the waiting dialog and clears its text; other dialogs stay
            // as they are.
            WaittingDlg.Hide();
        }
    }

    public void ShowMessageBoxDlg_YesNo(string title, string status, string bt0, string bt1, System.Action<AsyncResult> onResponse, object param)
    {
        MessageBoxDlg.ShowYesNo(title, status, bt0, bt1, onResponse, param);
    }

    public void ShowShopMessageBoxDlg_YesNo(string title, string status, string status1, string bt0, string bt1, System.Action<AsyncResult> onResponse, object param)
    {
        ShopMessageBoxDlg.ShowYesNo(title, status, status1, bt0, bt1, onResponse, param);
    }

    public void ShowMessageBoxDlg_Done(string title, string status, string btDone, System.Action<AsyncResult> onResponse, object param)
    {
        MessageBoxDlg.ShowDone(title, status, btDone, onResponse, param);
    }

    /// <summary>
    /// A dialog that the constructor did not find is skipped.
    /// </summary>
    public void HideAll()
    {
        if ( WaittingDlg != null && WaittingDlg.Obj.gameObject.activeSelf )
            WaittingDlg.Obj.gameObject.SetActive(false);
        if ( MessageBoxDlg != null && MessageBoxDlg.Obj.gameObject.activeSelf )
            MessageBoxDlg.Obj.gameObject.SetActive(false);
        if ( ShopMessageBoxDlg != null && ShopMessageBoxDlg.Obj.gameObject.activeSelf )
            ShopMessageBoxDlg.Obj.gameObject.SetActive(false);
    }
}
