/*
 * Backs the map screen's bindings with one close command. The command sends a
 * melravan_game_Complete analytics event and then pops the top screen state; Initialize creates
 * the command and Release has nothing to undo.
 */
using Dravetix.DataBinding;
using Dravetix.Service;

namespace Dravetix.IdleZombie
{
    public class MapViewModel : BindableObject, IViewModel
    {
        bool showCloseBtn = false;

        bool startEvacuate = false;

        public string ViewModel => "MapViewModel";


        public bool ShowCloseBtn
        {
            get { return showCloseBtn; }
            set
            {
                SetProperty(ref showCloseBtn, value, nameof(ShowCloseBtn));

            }
        }

        /// <summary>
        /// Null until Initialize runs.
        /// </summary>
        public ICommand CloseCommand { get; private set; }

        public void Initialize()
        {
            CloseCommand = new RelayCommand(() =>
            {
                AnalyticsManager.Instance.SendEvent(new melravan_game_Complete
                {
                    name = "4",
                });
                // The event is sent before the pop, whatever screen the pop reveals.
                ScreenManagerEx.Instance.PopState();
            });
        }

        public void Release()
        {

        }


    }


}
