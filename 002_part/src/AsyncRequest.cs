/// <summary>
/// 异步请求：任务完成标记与进度（0..1）
/// </summary>
public class AsyncRequest
{
    public bool IsDone = false;
    public float Progress = 0;
}
