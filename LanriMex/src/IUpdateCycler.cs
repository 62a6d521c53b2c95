/*
 * Init binds an update source before RunUpdate; cleared outside its mode.
 */
namespace LanriMex
{
    public interface IUpdateCycler
    {
        void Init(IUpdateSource Source);
        void RunUpdate();
        void ClearWhenNotInThisMode();
    }
}
