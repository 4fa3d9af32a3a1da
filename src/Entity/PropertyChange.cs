/*
 * Keeps one ready-made PropertyChangedEventArgs per property name, created once when the class is
 * first initialized, so code raising PropertyChanged can hand out a shared instance instead of
 * allocating a new argument for every change. Each field takes its name from nameof of itself, so
 * its PropertyName is exactly the field's own name: PropertyChange.Nickname carries "Nickname". A
 * listener matches on that string, so a field only serves a property of the same name; a property
 * with no field here needs its own argument or a new field.
 */
using System.ComponentModel;

namespace Elmezo.Entity
{
    /// <summary>
    /// One shared event argument per property name that the entities raise.
    /// </summary>
    public static class PropertyChange
    {
        /// <summary>
        /// nameof on the field being declared yields just its identifier, so renaming a field also
        /// changes the name every listener receives, and a bound property still using the old name
        /// then stops updating. The fields are kept in ordinal, case-sensitive order, where
        /// PlayerStatus sorts before Players because 'S' precedes 's'.
        /// </summary>
        public static readonly PropertyChangedEventArgs AttemptNumber = new PropertyChangedEventArgs(nameof(AttemptNumber));
        public static readonly PropertyChangedEventArgs Avatar = new PropertyChangedEventArgs(nameof(Avatar));
        public static readonly PropertyChangedEventArgs Content = new PropertyChangedEventArgs(nameof(Content));
        public static readonly PropertyChangedEventArgs CurrentActiveAttemptId = new PropertyChangedEventArgs(nameof(CurrentActiveAttemptId));
        public static readonly PropertyChangedEventArgs CurrentActiveAttemptNumber = new PropertyChangedEventArgs(nameof(CurrentActiveAttemptNumber));
        public static readonly PropertyChangedEventArgs CurrentActiveRound = new PropertyChangedEventArgs(nameof(CurrentActiveRound));
        /// <summary>
        /// Named like ICurrentAppUser.CurrentPlayer, so a change to that property can be raised
        /// with this shared instance, as CurrentUser can for ICurrentAppUser.CurrentUser.
        /// </summary>
        public static readonly PropertyChangedEventArgs CurrentPlayer = new PropertyChangedEventArgs(nameof(CurrentPlayer));
        public static readonly PropertyChangedEventArgs CurrentRoomId = new PropertyChangedEventArgs(nameof(CurrentRoomId));
        public static readonly PropertyChangedEventArgs CurrentUser = new PropertyChangedEventArgs(nameof(CurrentUser));
        public static readonly PropertyChangedEventArgs Date = new PropertyChangedEventArgs(nameof(Date));
        public static readonly PropertyChangedEventArgs DateUpdated = new PropertyChangedEventArgs(nameof(DateUpdated));
        public static readonly PropertyChangedEventArgs EventNameCode = new PropertyChangedEventArgs(nameof(EventNameCode));
        public static readonly PropertyChangedEventArgs GameMode = new PropertyChangedEventArgs(nameof(GameMode));
        public static readonly PropertyChangedEventArgs Id = new PropertyChangedEventArgs(nameof(Id));
        public static readonly PropertyChangedEventArgs IsPrivate = new PropertyChangedEventArgs(nameof(IsPrivate));
        public static readonly PropertyChangedEventArgs LastScrambleSolvedId = new PropertyChangedEventArgs(nameof(LastScrambleSolvedId));
        public static readonly PropertyChangedEventArgs LoadingPercentage = new PropertyChangedEventArgs(nameof(LoadingPercentage));
        public static readonly PropertyChangedEventArgs MaxPlayers = new PropertyChangedEventArgs(nameof(MaxPlayers));
        public static readonly PropertyChangedEventArgs Nickname = new PropertyChangedEventArgs(nameof(Nickname));
        public static readonly PropertyChangedEventArgs NoOfPlayers = new PropertyChangedEventArgs(nameof(NoOfPlayers));
        public static readonly PropertyChangedEventArgs NumberOfSolves = new PropertyChangedEventArgs(nameof(NumberOfSolves));
        public static readonly PropertyChangedEventArgs ParentInboxId = new PropertyChangedEventArgs(nameof(ParentInboxId));
        public static readonly PropertyChangedEventArgs Password = new PropertyChangedEventArgs(nameof(Password));
        public static readonly PropertyChangedEventArgs PlayerAttempts = new PropertyChangedEventArgs(nameof(PlayerAttempts));
        public static readonly PropertyChangedEventArgs PlayerId = new PropertyChangedEventArgs(nameof(PlayerId));
        public static readonly PropertyChangedEventArgs PlayerRole = new PropertyChangedEventArgs(nameof(PlayerRole));
        /// <summary>
        /// nameof keeps only the simple name, so this yields "PlayerStatus" just as it would for
        /// the enum of that name; PropertyName holds the property's name, never a status value.
        /// </summary>
        public static readonly PropertyChangedEventArgs PlayerStatus = new PropertyChangedEventArgs(nameof(PlayerStatus));
        public static readonly PropertyChangedEventArgs Players = new PropertyChangedEventArgs(nameof(Players));
        public static readonly PropertyChangedEventArgs Result = new PropertyChangedEventArgs(nameof(Result));
        public static readonly PropertyChangedEventArgs RoomId = new PropertyChangedEventArgs(nameof(RoomId));
        public static readonly PropertyChangedEventArgs RoomName = new PropertyChangedEventArgs(nameof(RoomName));
        public static readonly PropertyChangedEventArgs RoomOwner = new PropertyChangedEventArgs(nameof(RoomOwner));
        public static readonly PropertyChangedEventArgs RoundNumber = new PropertyChangedEventArgs(nameof(RoundNumber));
        public static readonly PropertyChangedEventArgs Scramble = new PropertyChangedEventArgs(nameof(Scramble));
        public static readonly PropertyChangedEventArgs Scrambles = new PropertyChangedEventArgs(nameof(Scrambles));
        public static readonly PropertyChangedEventArgs SenderId = new PropertyChangedEventArgs(nameof(SenderId));
        public static readonly PropertyChangedEventArgs SolveAttemptRoundId = new PropertyChangedEventArgs(nameof(SolveAttemptRoundId));
        public static readonly PropertyChangedEventArgs Status = new PropertyChangedEventArgs(nameof(Status));
    }
}
