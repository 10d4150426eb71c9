/// <summary>
/// Three Task steps of the play flow, each finished by setting Request.IsDone. The rebirth task
/// polls the player car every Update and completes once its state is no longer "CarRebirthState".
/// The failed-dialog task lowers PlayManager's FailedChooseCount when constructed, raises
/// IsFailedDlgShow and calls ShowFailedDlgHander in Start, then waits until the flag is cleared.
/// The settlement task does all its work in Start, calling the handlers that are set, and is done
/// at once.
/// </summary>
public class PlayRebirthTask : Task
{
    GameCar _playerCar = null;

    public PlayRebirthTask(GameCar playerCar)
    {
        _playerCar = playerCar;
    }

    public override void Update()
    {
        if (_playerCar.StateMgr.CurStateId != "CarRebirthState")
        {
            Request.IsDone = true;
        }
    }
}

public class PlayShowFailedDlgTask : Task
{
    PlayManager.PlayTaskType _ptt;
    public PlayShowFailedDlgTask(PlayManager.PlayTaskType ptt)
    {
        _ptt = ptt;
        PlayManager.Instance.FailedChooseCount--;
    }

    public override void Start()
    {
        base.Start();
        PlayManager.Instance.IsFailedDlgShow = true;
        PlayManager.Instance.ShowFailedDlgHander(_ptt);
    }

    public override void Update()
    {
        if (!PlayManager.Instance.IsFailedDlgShow)
        {
            Request.IsDone = true;
        }
    }
}
public class PlayShowSettlementDlgTask : Task
{
    PlayManager.PlayTaskType _ptt;
    public PlayShowSettlementDlgTask(PlayManager.PlayTaskType ptt)
    {
        _ptt = ptt;
    }

    public override void Start()
    {
        base.Start();
        // Only types ordered at or below Behind report a result; settlement is shown for every type
        // and the task ends immediately.
        if (_ptt <= PlayManager.PlayTaskType.Behind && PlayManager.Instance.PlayResultHander != null)
        {
            PlayManager.Instance.PlayResultHander(_ptt);
        }
        if (PlayManager.Instance.ShowSettlementDlgHander != null)
            PlayManager.Instance.ShowSettlementDlgHander(_ptt);
        Request.IsDone = true;
    }
}
