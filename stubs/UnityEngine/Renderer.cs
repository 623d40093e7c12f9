// Stand-in for UnityEngine.Renderer and MeshRenderer (Unity 4): materials (instanced on first access) and world bounds; nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] _materials = new Material[0];
        [NonSerialized] bool[] _owned = new bool[0];

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set { Assign(value, false); }
        }

        public Material material
        {
            get { return _materials.Length > 0 ? Instance(0) : null; }
            set { Assign(value, true); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_materials.Clone(); }
            set { Assign(value, false); }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _materials.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])_materials.Clone();
            }
            set { Assign(value, true); }
        }

        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null || filter.sharedMesh == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                return Engine.WorldBounds(transform, filter.sharedMesh.bounds);
            }
        }

        void SizeOwned()
        {
            if (_owned == null || _owned.Length != _materials.Length)
            {
                _owned = new bool[_materials.Length];
            }
        }

        Material Instance(int index)
        {
            SizeOwned();
            if (!_owned[index] && _materials[index] != null)
            {
                Material copy = new Material(_materials[index]);
                copy.name = _materials[index].name + " (Instance)";
                _materials[index] = copy;
                _owned[index] = true;
            }
            return _materials[index];
        }

        void Assign(Material value, bool owned)
        {
            if (_materials.Length == 0)
            {
                Assign(new[] { value }, owned);
                return;
            }
            SizeOwned();
            _materials[0] = value;
            _owned[0] = owned;
        }

        void Assign(Material[] value, bool owned)
        {
            _materials = (Material[])value.Clone();
            _owned = new bool[_materials.Length];
            for (int i = 0; i < _owned.Length; i++)
            {
                _owned[i] = owned;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
