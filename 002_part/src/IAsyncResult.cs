/// <summary>
/// 异步结果：回调带回的状态码与调用时传入的状态对象
/// </summary>
public interface IAsyncResult
{
    int ResponseCode { get; set; }
    object AsyncState { get; set; }
}
