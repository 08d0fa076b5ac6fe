/// <summary>
/// Shared tuning values; CameraFollowGoat skips any frame whose deltaTime exceeds LimitDeltaTime.
/// </summary>
public static class Constants
{
	public static float DashDistance = 90f;
	
	public static float LimitDeltaTime = 0.06f;
}
