// Stand-in for the Unity engine: the UI types (uGUI as of Unity 5.1, with BaseVertexEffect and
// OnFillVBO). They hold their values and draw nothing.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        public virtual bool Raycast(Vector2 sp, Camera eventCamera) { return isActiveAndEnabled; }

        public virtual void SetVerticesDirty() { }

        // Nothing is drawn, so no vertices are filled.
        protected virtual void OnFillVBO(List<UIVertex> vbo) { }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : UIBehaviour { }

    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        public string text { get; set; } = "";
        public OnValidateInput onValidateInput { get; set; }
    }

    public class Mask : UIBehaviour { }

    public struct UIVertex
    {
        public Vector3 position;
    }

    public abstract class BaseVertexEffect : UIBehaviour
    {
        protected Graphic graphic { get { return GetComponent<Graphic>(); } }

        public abstract void ModifyVertices(List<UIVertex> verts);
    }
}
