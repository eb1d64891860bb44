// Stand-in for the Unity renderer types that the Easy Save 2 LineRenderer type reads and writes.
// Nothing is drawn; the values are kept.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum LightProbeUsage { Off, BlendProbes, UseProxyVolume, CustomProvided = 4 }
    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public enum LineTextureMode { Stretch, Tile, DistributePerSegment, RepeatPerSegment }
    public enum LineAlignment { View, TransformZ }
    public enum MotionVectorGenerationMode { Camera, Object, ForceNoMotion }

    /// <summary>
    /// Gradient has no keys or Evaluate here, unlike Unity's.
    /// </summary>
    public class Gradient { }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }
        /// <summary>
        /// material and sharedMaterial are unlinked stored values here, unlike Unity, where reading
        /// material returns a per-renderer copy of sharedMaterial.
        /// </summary>
        public Material material { get; set; }
        public Material sharedMaterial { get; set; }
        public Material[] materials { get; set; }
        public Material[] sharedMaterials { get; set; }
        public int lightmapIndex { get; set; }
        public int realtimeLightmapIndex { get; set; }
        public Vector4 lightmapScaleOffset { get; set; }
        public Vector4 realtimeLightmapScaleOffset { get; set; }
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; }
        public LightProbeUsage lightProbeUsage { get; set; }
        public GameObject lightProbeProxyVolumeOverride { get; set; }
        public Transform probeAnchor { get; set; }
        public ReflectionProbeUsage reflectionProbeUsage { get; set; }
        /// <summary>
        /// The sorting layer's name and ID are stored apart here, unlike Unity, where setting one
        /// updates the other.
        /// </summary>
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public float widthMultiplier { get; set; }
        public Color startColor { get; set; }
        public Color endColor { get; set; }
        public Gradient colorGradient { get; set; }
        public bool useWorldSpace { get; set; }
        public bool loop { get; set; }
        public int numCornerVertices { get; set; }
        public int numCapVertices { get; set; }
        public LineTextureMode textureMode { get; set; }
        public LineAlignment alignment { get; set; }

        public int positionCount
        {
            get => points.Length;
            set => System.Array.Resize(ref points, value);
        }
        /// <summary>Copies the positions into the array and returns how many were copied.</summary>
        public int GetPositions(Vector3[] positions)
        {
            int n = System.Math.Min(positions.Length, points.Length);
            System.Array.Copy(points, positions, n);
            return n;
        }
        public void SetPositions(Vector3[] positions)
        {
            System.Array.Copy(positions, points, System.Math.Min(positions.Length, points.Length));
        }
    }
}
