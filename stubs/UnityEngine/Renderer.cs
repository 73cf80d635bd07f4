// Stand-in for the Unity engine's renderers: Renderer, MeshRenderer, SpriteRenderer, LineRenderer; state only, nothing is drawn (stubs/UnityEngine, rendering).
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _sharedMaterials = new Material[0];
        private bool[] _isInstance = new bool[0];

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material sharedMaterial
        {
            get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
            set
            {
                if (_sharedMaterials.Length == 0)
                {
                    sharedMaterials = new[] { value };
                }
                else
                {
                    _sharedMaterials[0] = value;
                    _isInstance[0] = false;
                }
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_sharedMaterials.Clone(); }
            set
            {
                _sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
                _isInstance = new bool[_sharedMaterials.Length];
            }
        }

        // The first access gives this renderer its own copy of the shared material, as Unity does.
        public Material material
        {
            get
            {
                if (_sharedMaterials.Length == 0 || _sharedMaterials[0] == null)
                {
                    return null;
                }
                InstantiateMaterial(0);
                return _sharedMaterials[0];
            }
            // A material set from outside is shared until the next read; this renderer's own copy set back stays its own.
            set
            {
                if (_sharedMaterials.Length == 0 || !_isInstance[0] || !ReferenceEquals(_sharedMaterials[0], value))
                {
                    sharedMaterial = value;
                }
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _sharedMaterials.Length; i++)
                {
                    InstantiateMaterial(i);
                }
                return (Material[])_sharedMaterials.Clone();
            }
            set
            {
                sharedMaterials = value;
                for (int i = 0; i < _isInstance.Length; i++)
                {
                    _isInstance[i] = true;
                }
            }
        }

        private void InstantiateMaterial(int index)
        {
            if (!_isInstance[index] && _sharedMaterials[index] != null)
            {
                Material copy = new Material(_sharedMaterials[index]);
                copy.name = _sharedMaterials[index].name + " (Instance)";
                _sharedMaterials[index] = copy;
                _isInstance[index] = true;
            }
        }

        // The world box around what the renderer draws.
        public Bounds bounds
        {
            get { return ComputeWorldBounds(); }
        }

        internal virtual Bounds ComputeWorldBounds()
        {
            Bounds local;
            if (!TryGetLocalBounds(out local))
            {
                return new Bounds(transform.position, Vector3.zero);
            }
            return local.Transformed(transform.localToWorldMatrix);
        }

        internal virtual bool TryGetLocalBounds(out Bounds local)
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null)
            {
                local = filter.sharedMesh.bounds;
                return true;
            }
            local = new Bounds();
            return false;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        internal override bool TryGetLocalBounds(out Bounds local)
        {
            local = sprite != null ? sprite.bounds : new Bounds();
            return sprite != null;
        }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];
        private Gradient _colorGradient = new Gradient();

        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;

        public int positionCount
        {
            get { return _positions.Length; }
            set { Array.Resize(ref _positions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            // An index outside 0..positionCount-1 is dropped silently here, where Unity reports an
            // out-of-bounds error.
            if (index >= 0 && index < _positions.Length)
            {
                _positions[index] = position;
            }
        }

        public Vector3 GetPosition(int index)
        {
            return index >= 0 && index < _positions.Length ? _positions[index] : Vector3.zero;
        }

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < _positions.Length; i++)
            {
                _positions[i] = positions[i];
            }
        }

        public int GetPositions(Vector3[] positions)
        {
            int count = Math.Min(positions.Length, _positions.Length);
            Array.Copy(_positions, positions, count);
            return count;
        }

        // As Unity: handed out and taken in as copies.
        public Gradient colorGradient
        {
            get { return _colorGradient.Copy(); }
            set { _colorGradient = value != null ? value.Copy() : new Gradient(); }
        }

        public Color startColor
        {
            get { return _colorGradient.Evaluate(0f); }
            set { SetEndColors(value, endColor); }
        }

        public Color endColor
        {
            get { return _colorGradient.Evaluate(1f); }
            set { SetEndColors(startColor, value); }
        }

        private void SetEndColors(Color start, Color end)
        {
            _colorGradient.SetKeys(
                new[] { new GradientColorKey(start, 0f), new GradientColorKey(end, 1f) },
                new[] { new GradientAlphaKey(start.a, 0f), new GradientAlphaKey(end.a, 1f) });
        }

        internal override bool TryGetLocalBounds(out Bounds local)
        {
            local = new Bounds();
            if (_positions.Length == 0)
            {
                return false;
            }
            local = new Bounds(_positions[0], Vector3.zero);
            foreach (Vector3 position in _positions)
            {
                local.Encapsulate(position);
            }
            return true;
        }

        internal override Bounds ComputeWorldBounds()
        {
            Bounds points;
            if (useWorldSpace && TryGetLocalBounds(out points))
            {
                // The box spans the points alone, so a straight line has zero thickness across it,
                // while Unity's line bounds also take in the line width.
                return points;
            }
            return base.ComputeWorldBounds();
        }
    }
}
