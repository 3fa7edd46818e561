// The Player's typed commands: the stand-ins for touch and screen.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using Dravetix.DataBinding;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public class Commands
    {
        /// <summary>The frames a drag or a pinch takes, a step each.</summary>
        private const int GestureFrames = 8;

        /// <summary>The pixels between a pinch's fingers as they touch the screen.</summary>
        private const float PinchSpread = 100;

        private readonly TextWriter output;

        /// <summary>Set by pause, cleared by resume: a wait between them runs no frames.</summary>
        private bool paused;

        public Commands(TextWriter output)
        {
            this.output = output;
        }

        /// <summary>
        /// Runs one command line; false once the Player is to stop.
        /// </summary>
        public bool Execute(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return true;
            }
            var argument = parts.Length > 1 ? parts[1].Trim() : null;
            switch (parts[0])
            {
                case "wait":
                    if (float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
                    {
                        if (paused)
                        {
                            PlayerLoop.RunInBackground(seconds);
                        }
                        else
                        {
                            PlayerLoop.Run(seconds);
                        }
                    }
                    else
                    {
                        output.WriteLine("wait: give the seconds to run");
                    }
                    break;
                case "tap":
                    Tap(argument);
                    break;
                case "show":
                    Run(() => Show(argument));
                    break;
                case "click":
                    Click(argument);
                    break;
                case "hold":
                    Hold(argument);
                    break;
                case "drag":
                    Drag(argument);
                    break;
                case "pinch":
                    Pinch(argument);
                    break;
                case "screen":
                    Screen();
                    break;
                case "pause":
                case "resume":
                    paused = parts[0] == "pause";
                    PlayerLoop.SendApplicationMessage("OnApplicationPause", paused);
                    break;
                case "quit":
                    return false;
                default:
                    output.WriteLine($"Unknown command {parts[0]}: wait S, tap Path, show Path, click Name, hold Name S, drag Name DX DY, pinch F, screen, pause, resume, quit");
                    break;
            }
            return !PlayerLoop.QuitRequested;
        }

        /// <summary>
        /// Follows the path with the project's Binding. A number in it takes that item of the list
        /// before it, and the rest of the path is bound to the item, as a list's item view binds it.
        /// </summary>
        private bool Resolve(string command, string path, out object value)
        {
            value = null;
            var parts = (path ?? string.Empty).Split('.');
            int start = 0;
            for (int i = 0; i <= parts.Length; i++)
            {
                if (i < parts.Length && !int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out _))
                {
                    continue;
                }
                if (start == 0 || i > start)
                {
                    var binding = new Binding(string.Join(".", parts, start, i - start), null, null);
                    binding.Bind(value);
                    binding.Unbind();
                    if (binding.Error != null)
                    {
                        output.WriteLine($"{command} {path}: {binding.Error}");
                        return false;
                    }
                    value = binding.Value;
                }
                if (i < parts.Length)
                {
                    var index = int.Parse(parts[i], CultureInfo.InvariantCulture);
                    if (!(value is IList list) || index >= list.Count || list[index] == null)
                    {
                        output.WriteLine($"{command} {path}: no item {index} there");
                        return false;
                    }
                    value = list[index];
                    start = i + 1;
                }
            }
            return true;
        }

        private void Tap(string path)
        {
            var screens = ScreenManagerEx.Instance;
            if (!screens.InputEnabled || !screens.CanvasActive)
            {
                output.WriteLine($"tap {path}: " + (screens.InputEnabled ? "the canvas is hidden" : "input is off"));
                return;
            }
            if (!Resolve("tap", path, out var value))
            {
                return;
            }
            if (value is ICommand command)
            {
                Run(command.Execute);
            }
            else
            {
                output.WriteLine($"tap {path}: no command there");
            }
        }

        private void Show(string path)
        {
            if (Resolve("show", path, out var value))
            {
                output.WriteLine(Format(value));
            }
        }

        private void Click(string name)
        {
            var target = Hit("click", name);
            if (target == null)
            {
                return;
            }
            if (Deliver<IPointerClickHandler>(target, handler => handler.OnPointerClick(new PointerEventData(EventSystem.current))) == 0)
            {
                output.WriteLine($"click {name}: nothing there takes a click");
            }
        }

        /// <summary>
        /// A press on the object, S seconds of game time, then its release.
        /// </summary>
        private void Hold(string argument)
        {
            if (!Split(argument, 1, "hold: give the object's name and the seconds to hold", out var name, out var numbers))
            {
                return;
            }
            var target = Hit("hold", name);
            if (target == null)
            {
                return;
            }
            var press = new PointerEventData(EventSystem.current);
            if (Deliver<IPointerDownHandler>(target, handler => handler.OnPointerDown(press)) == 0)
            {
                output.WriteLine($"hold {name}: nothing there takes a press");
                return;
            }
            PlayerLoop.Run(numbers[0]);
            Deliver<IPointerUpHandler>(target, handler => handler.OnPointerUp(press));
        }

        /// <summary>
        /// A drag from the middle of the screen by DX, DY pixels, as the EventSystem hands it to
        /// the object under the pointer: its begin, a step each frame, its end.
        /// </summary>
        private void Drag(string argument)
        {
            if (!Split(argument, 2, "drag: give the object's name and the pixels to drag across and up", out var name, out var numbers))
            {
                return;
            }
            var target = Hit("drag", name);
            if (target == null)
            {
                return;
            }
            PointerEventData At(int step)
            {
                var position = new Vector2(UnityEngine.Screen.width / 2f + numbers[0] * step / GestureFrames, UnityEngine.Screen.height / 2f + numbers[1] * step / GestureFrames);
                return new PointerEventData(EventSystem.current) { position = position, pointerCurrentRaycast = new RaycastResult { gameObject = target, screenPosition = position } };
            }
            if (Deliver<IBeginDragHandler>(target, handler => handler.OnBeginDrag(At(0))) == 0)
            {
                output.WriteLine($"drag {name}: nothing there takes a drag");
                return;
            }
            for (int step = 1; step <= GestureFrames; step++)
            {
                var moved = At(step);
                Deliver<IDragHandler>(target, handler => handler.OnDrag(moved));
                PlayerLoop.Frame();
            }
            Deliver<IEndDragHandler>(target, handler => handler.OnEndDrag(At(GestureFrames)));
        }

        /// <summary>
        /// Two fingers about the middle of the screen that move F pixels further apart (closer if
        /// F is negative), a step each frame, as Input reports them; then they lift.
        /// </summary>
        private void Pinch(string argument)
        {
            if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var pixels))
            {
                output.WriteLine("pinch: give the pixels the fingers move apart");
                return;
            }
            float x = UnityEngine.Screen.width / 2f, y = UnityEngine.Screen.height / 2f;
            for (int step = 1; step <= GestureFrames; step++)
            {
                float before = (PinchSpread + pixels * (step - 1) / GestureFrames) / 2;
                float after = (PinchSpread + pixels * step / GestureFrames) / 2;
                Input.SetTouches(new Touch { position = new Vector2(x - after, y), deltaPosition = new Vector2(before - after, 0) },
                    new Touch { position = new Vector2(x + after, y), deltaPosition = new Vector2(after - before, 0) });
                PlayerLoop.Frame();
            }
            Input.SetTouches();
        }

        /// <summary>
        /// The argument's first word, a name, and that many numbers after it; false, and the
        /// command's form, when they aren't given.
        /// </summary>
        private bool Split(string argument, int count, string form, out string name, out float[] numbers)
        {
            var words = (argument ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            name = words.Length > 0 ? words[0] : null;
            numbers = new float[count];
            bool given = words.Length == count + 1;
            for (int i = 0; given && i < count; i++)
            {
                given = float.TryParse(words[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]);
            }
            if (!given)
            {
                output.WriteLine(form);
            }
            return given;
        }

        /// <summary>
        /// The scene object of that name, as a pointer hits it; or null, and why: nothing is hit
        /// while ScreenManagerEx holds input off, nor an object whose colliders are all switched off.
        /// </summary>
        private GameObject Hit(string command, string name)
        {
            if (!ScreenManagerEx.Instance.InputEnabled)
            {
                output.WriteLine($"{command} {name}: input is off");
                return null;
            }
            var target = GameObject.Find(name ?? string.Empty);
            if (!target)
            {
                output.WriteLine($"{command} {name}: no such object");
                return null;
            }
            var colliders = target.GetComponents<Collider>();
            if (colliders.Length > 0 && Array.TrueForAll(colliders, collider => !collider.enabled))
            {
                output.WriteLine($"{command} {name}: hits nothing, its collider is off");
                return null;
            }
            return target;
        }

        /// <summary>
        /// Hands an event to the object's handlers of type T, as the EventSystem does; the number
        /// of handlers.
        /// </summary>
        private static int Deliver<T>(GameObject target, Action<T> send)
        {
            var handlers = target.GetComponents<T>();
            foreach (var handler in handlers)
            {
                Run(() => send(handler));
            }
            return handlers.Length;
        }

        /// <summary>
        /// Runs what a touch sets off; what it throws is logged and the Player goes on, as the
        /// engine's loop does.
        /// </summary>
        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        private void Screen()
        {
            var screens = ScreenManagerEx.Instance;
            output.WriteLine("State: " + string.Join(" > ", screens.States));
            if (screens.Panels.Count > 0)
            {
                output.WriteLine("Panels: " + string.Join(", ", screens.Panels));
            }
            if (!screens.InputEnabled)
            {
                output.WriteLine("Input: off");
            }
            if (!screens.CanvasActive)
            {
                output.WriteLine("Canvas: hidden");
            }
            var boxes = MessageBoxManager.Instance;
            if (boxes.CurrentOpenMSG != null)
            {
                var args = boxes.CurrentArgs;
                output.WriteLine($"MessageBox: {boxes.CurrentOpenMSG}" + (args == null ? string.Empty
                    : $" | {args.titleText} | {args.messageText} | {args.yesText}" + (args.onlyYesButton ? string.Empty : $" | {args.noText}")));
            }
            foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
            {
                output.WriteLine($"Text {text.name}: {text.text}");
            }
        }

        private static string Format(object value)
        {
            return value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value?.ToString() ?? "null";
        }
    }
}
