/// <summary>
/// 屏幕宽高比，由SyvolinHelper.GetScreenAspectRatio给出
/// </summary>
public enum ScreenAspectRatio
{
    /// <summary>
    /// AR_Unknown is 0, so it is also what an unassigned field of this type holds.
    /// </summary>
    AR_Unknown,
    AR_16_9_854x480_960x540_1280x720_1920x1080_1024x576,
    AR_16_9_1024x600,
    AR_16_10_1920x1200,
    AR_3_2_480x320_960x640,
    AR_4_3_640x480_1024x768,
    AR_5_4_1280x1024,
    AR_5_3_800x480
}
