using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// Adds letter spacing for the Text element.
    /// </summary>
    [AddComponentMenu("UI/Effects/Letter Spacing", 14)]
    public class LetterSpacing : BaseVertexEffect
    {
        /// <summary>
        /// Extra advance per character, as a percentage of the font size.
        /// </summary>
        [SerializeField] private float m_spacing;

        protected LetterSpacing()
        {
        }

        public float spacing
        {
            get { return m_spacing; }
            set
            {
                // Unchanged values skip SetVerticesDirty and so avoid a mesh rebuild.
                if (m_spacing == value) return;
                m_spacing = value;
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public override void ModifyVertices(List<UIVertex> verts)
        {
            if (!IsActive()) {
                return;
            }

            Text text = GetComponent<Text>();
            if (text == null) {
                Debug.LogWarning("LetterSpacing: Missing Text component");
                return;
            }

            // Characters are counted from the raw string, assuming every character, newline
            // included, has its own quad in verts.
            string[] lines = text.text.Split('\n');
            Vector3 pos;
            // The extra offset per character: spacing 10 at font size 40 gives 4 units.
            float letterOffset = spacing * text.fontSize / 100f;
            float alignmentFactor = 0f;

            // Controls where the added width goes: 0 grows to the right, 0.5 to both sides, 1 to
            // the left.
            switch (text.alignment)
            {
                case TextAnchor.LowerLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.UpperLeft:
                    alignmentFactor = 0f;
                    break;
                case TextAnchor.LowerCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.UpperCenter:
                    alignmentFactor = 0.5f;
                    break;
                case TextAnchor.LowerRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.UpperRight:
                    alignmentFactor = 1f;
                    break;
            }

            int characterCount = 0;

            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                // Example: 5 characters with a step of 4, centered, give 16 * 0.5 = 8, so the
                // characters shift by -8, -4, 0, 4, 8.
                float lineOffset = ((line.Length - 1) * letterOffset) * alignmentFactor;

                for (int j = 0; j < line.Length; j++)
                {
                    // The Text mesh has four vertices per character, in character order.
                    int index = characterCount * 4;
                    int index1 = (characterCount * 4) + 1;
                    int index2 = (characterCount * 4) + 2;
                    int index3 = (characterCount * 4) + 3;

                    // Stops when the mesh holds fewer quads than the string has characters.
                    if (index3 > verts.Count - 1) {
                        return;
                    }

                    // Get the first vertex in the set of 4 for this character
                    UIVertex vert = verts[index];
                    UIVertex vert1 = verts[index1];
                    UIVertex vert2 = verts[index2];
                    UIVertex vert3 = verts[index3];

                    // Offset the set by the total width of the line of characters - multiplied by the spacing required
                    pos = (Vector3.right * ((letterOffset * j) - lineOffset));

                    // Apply the offset to the set of 4 vertices
                    vert.position += pos;
                    vert1.position += pos;
                    vert2.position += pos;
                    vert3.position += pos;

                    // Update the vertex set back into the array
                    verts[index] = vert;
                    verts[index1] = vert1;
                    verts[index2] = vert2;
                    verts[index3] = vert3;

                    characterCount++;
                }

                // Skip the vertex set of the newline character
                characterCount++;
            }
        }
    }
}
