/*
 * View model lifecycle: initialize, release, and a view model name string.
 */
namespace Dravetix.IdleZombie
{
    public interface IViewModel
    {
        void Initialize();

        void Release();

        string ViewModel { get; }
    }
}
