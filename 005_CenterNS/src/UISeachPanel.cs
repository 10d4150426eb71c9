/*
 * Init finds the PVP loading panel under the app's GUI root and caches its progress text plus each
 * player's ID and car name texts; all fields stay null until Init is called.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 搜索玩家面板
/// </summary>
public class UISeachPanel
{
    public Transform  Obj = null;

    public Text TxStatus;
    public Text TxPlayer1UserID;
    public Text TxPlayer1CarName;
    public Text TxPlayer2UserID;
    public Text TxPlayer2CarName;

    public void Init()
    {
        Obj = GameApp.Instance.transform.Find("GUIRoot/Canvas/UILoadingPVPGamePanel");
        TxStatus = Obj.Find("Progress/TX_Info").GetComponent<Text>();
        TxPlayer1UserID = Obj.Find("Base/TX_Player1").GetComponent<Text>();
        TxPlayer1CarName = Obj.Find("Base/TX_Player1/TX_CarName").GetComponent<Text>();
        TxPlayer2UserID = Obj.Find("Base/TX_Player2").GetComponent<Text>();
        TxPlayer2CarName = Obj.Find("Base/TX_Player2/TX_CarName").GetComponent<Text>();
    }

    void OnDestroy()
    {
        
    }
}
