// Stand-in for the screen and the touch (the stand-in's own, Unity has no such class): clicks, typing and toggling
// delivered to the UI by object path as Unity's event system delivers them, and a listing of the UI on screen.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class UIInput
    {
        // A press and release on the object: pointer down, up and click go to the nearest object up from it that
        // handles each, as on a touch. False when the object is not on screen or a CanvasGroup stops the touch.
        public static bool Click(string path)
        {
            GameObject target = Reachable(path);
            if (target == null)
            {
                return false;
            }
            PointerEventData data = Press(target);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
            return ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler) != null | data.pointerPress != null;
        }

        // A drag of one object released over another: the drop goes to the nearest object up from the target that
        // handles it, with the dragged object as pointerDrag.
        public static bool Drag(string path, string targetPath)
        {
            GameObject dragged = Reachable(path), target = Reachable(targetPath);
            if (dragged == null || target == null)
            {
                return false;
            }
            var data = new PointerEventData(EventSystem.current) { pointerId = 0, pointerEnter = target, pointerDrag = dragged };
            return ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.dropHandler) != null;
        }

        // Typing into an input field: the text changes (onValueChanged), then editing ends (onEndEdit).
        public static bool Type(string path, string text)
        {
            InputField field = Reachable(path)?.GetComponent<InputField>();
            if (field == null || !field.IsActive() || !field.IsInteractable())
            {
                return false;
            }
            Deliver(() =>
            {
                field.text = text;
                field.onEndEdit.Invoke(field.text);
            });
            return true;
        }

        public static bool SetToggle(string path, bool on)
        {
            Toggle toggle = Reachable(path)?.GetComponent<Toggle>();
            if (toggle == null || !toggle.IsActive() || !toggle.IsInteractable())
            {
                return false;
            }
            Deliver(() => toggle.isOn = on);
            return true;
        }

        // A slider moved to the value, or a dropdown's option of that index picked (onValueChanged).
        public static bool SetValue(string path, float value)
        {
            GameObject target = Reachable(path);
            Selectable control = target == null ? null : (Selectable)target.GetComponent<Slider>() ?? target.GetComponent<Dropdown>();
            if (control == null || !control.IsActive() || !control.IsInteractable())
            {
                return false;
            }
            if (control is Slider slider)
            {
                Deliver(() => slider.value = value);
            }
            else
            {
                Deliver(() => ((Dropdown)control).value = (int)value);
            }
            return true;
        }

        // As the event system does, an exception a handler raises is logged and the input goes on.
        private static void Deliver(System.Action change)
        {
            try
            {
                change();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        // A finger pressed on the object, slid to the screen point and lifted, held still while hold runs frames after the
        // press and after the slide: the press, begin drag and drag, then the release and end drag, as the event system
        // sends them.
        public static bool Drag(string path, Vector2 screenPoint, System.Action hold)
        {
            GameObject target = Reachable(path);
            if (target == null)
            {
                return false;
            }
            PointerEventData data = Press(target);
            hold();
            data.position = screenPoint;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            hold();
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            return data.pointerPress != null || data.pointerDrag != null;
        }

        // A touch on the object (a UI object's screen point is its position, on a screen-space canvas): a press elsewhere
        // than on the selected control drops the selection, then pointer down goes to the nearest object up that
        // handles it, as Unity's input module does.
        private static PointerEventData Press(GameObject target)
        {
            Vector3 at = target.transform.position;
            var data = new PointerEventData(EventSystem.current) { pointerId = 0, pointerEnter = target, position = new Vector2(at.x, at.y) };
            if (data.selectedObject != target.GetComponentInParent<Selectable>()?.gameObject)
            {
                data.selectedObject = null;
            }
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            return data;
        }

        // One line per active object that shows a text or takes input: its path, then what it holds.
        public static string Describe()
        {
            var result = new StringBuilder();
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                if (go.transform.parent == null && go.activeInHierarchy)
                {
                    Describe(go.transform, go.name, result);
                }
            }
            return result.ToString();
        }

        private static void Describe(Transform t, string path, StringBuilder result)
        {
            var parts = new List<string>();
            foreach (Component c in t.gameObject.GetComponents<Behaviour>())
            {
                if (c is Text text && text.enabled)
                {
                    parts.Add("Text \"" + text.text.Replace("\n", "\\n") + "\"");
                }
                else if (c is InputField field)
                {
                    parts.Add("InputField \"" + field.text + "\"");
                }
                else if (c is Slider slider)
                {
                    parts.Add("Slider " + slider.value);
                }
                else if (c is Toggle toggle)
                {
                    parts.Add("Toggle " + (toggle.isOn ? "on" : "off"));
                }
                else if (c is Dropdown dropdown)
                {
                    parts.Add("Dropdown " + dropdown.value + " of " + string.Join(";", dropdown.options.ConvertAll(o => o.text)));
                }
                else if (c is Selectable)
                {
                    parts.Add(c.GetType().Name);
                }
                if (c is Selectable selectable && !selectable.IsInteractable())
                {
                    parts.Add("(disabled)");
                }
            }
            if (parts.Count > 0)
            {
                result.Append(path).Append("  ").Append(string.Join(" ", parts)).Append('\n');
            }
            foreach (Transform child in t.m_children.ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    Describe(child, path + "/" + child.name, result);
                }
            }
        }

        // As GameObject.Find; a step "Name[n]" below the root picks the n-th child of that name (from 0), for lists of items.
        private static GameObject Find(string path)
        {
            if (!path.Contains("["))
            {
                return GameObject.Find(path);
            }
            string[] steps = path.Split('/');
            Transform at = GameObject.Find(steps[0])?.transform;
            for (int i = 1; i < steps.Length && at != null; i++)
            {
                int open = steps[i].EndsWith("]") ? steps[i].LastIndexOf('[') : -1;
                string name = open < 0 ? steps[i] : steps[i].Substring(0, open);
                int n = open < 0 ? 0 : int.Parse(steps[i].Substring(open + 1, steps[i].Length - open - 2));
                at = at.m_children.FindAll(c => c.name == name).ElementAtOrDefault(n);
            }
            return at?.gameObject;
        }

        private static GameObject Reachable(string path)
        {
            GameObject target = Find(path);
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts)
                {
                    return null;
                }
            }
            return target;
        }
    }
}
