// Stand-in for GoKit's EaseType enum: the curves the game picks, plus the default Linear.

public enum EaseType
{
    Linear,
    QuadIn,
    QuadOut,
    CubicIn,
    CubicOut,
    ExpoIn,
    ExpoOut,
    ElasticOut
}
