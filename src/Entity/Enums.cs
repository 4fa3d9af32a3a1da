namespace Elmezo.Entity.Enums
{
    // The names are stored and compared as strings, so they must not change.
    public enum PlayerStatus { Connecting, Ready, NotReady, Scrambling, Solving, Done }

    public enum PlayerStatusEnum { Ready, NotReady }

    public enum PlayerRoleEnum { Host, Joiner }

    public enum PuzzleViewEnum { Flat, ThreeDimension }

    public enum ValidationEnum { None, Email, Password, Username, WcaId, Time }
}
