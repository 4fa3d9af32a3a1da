/*
 * Lists the states an advertisement can report, from loading through failure to reward.
 */
namespace Elmezo.ViewModels
{
    public enum AdStatusEnum
    {
        Loading,
        Success,
        Failed,
        Rewarded,
    }
}
