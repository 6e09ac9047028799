// Stand-in for GoKit's small enums (TweenState, LookAtType, ShakeType), pre-"Go"-prefix names.

public enum TweenState
{
    Running,
    Paused,     // made but not played yet
    Complete,
    Destroyed
}

public enum LookAtType
{
    None
}

public enum ShakeType
{
    Position,
    Eulers
}
