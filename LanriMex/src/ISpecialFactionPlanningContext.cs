/*
 * Lets planning work be marked done and later checked.
 */
namespace LanriMex
{
    public interface ISpecialFactionPlanningContext
    {
        void SetWorkDone();
        bool GetIsWorkDone();
    }
}
