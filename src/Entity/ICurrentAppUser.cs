namespace Elmezo.Entity
{
    /// <summary>
    /// The signed-in user and the matching player, shared by every view model.
    /// </summary>
    public interface ICurrentAppUser
    {
        Player CurrentPlayer { get; set; }
        User CurrentUser { get; set; }
    }
}
