/*
 * Saves and restores a LineRenderer's settings through the ES2 writer and reader, one value after
 * another with no names or tags. Write casts the object and emits the width, color, point-count,
 * rendering, lighting and sorting values, then the point array. Read(reader) takes or creates a
 * LineRenderer and hands it to Read(reader, c), which assigns the values back in the same
 * sequence. The stream only lines up when both lists keep the same order and types, so a field
 * added, removed or moved in one method must be matched in the other.
 */
using System;
using UnityEngine;

public class ES2UserType_UnityEngineLineRenderer : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        // The cast throws InvalidCastException if obj is not a LineRenderer; the constructor's
        // typeof(LineRenderer) ties this handler to that type.
        LineRenderer instance = (LineRenderer)obj;
        writer.Write(instance.startWidth);
        writer.Write(instance.endWidth);
        writer.Write(instance.widthMultiplier);
        writer.Write(instance.startColor);
        writer.Write(instance.endColor);
        writer.Write(instance.colorGradient);
        writer.Write(instance.positionCount);
        writer.Write(instance.useWorldSpace);
        writer.Write(instance.loop);
        writer.Write(instance.numCornerVertices);
        writer.Write(instance.numCapVertices);
        writer.Write(instance.textureMode);
		writer.Write(instance.alignment);
		writer.Write(instance.enabled);
		writer.Write(instance.shadowCastingMode);
		writer.Write(instance.receiveShadows);
		// Material references go through ES2's handling for Material and Material[]; the matching
		// Read lines use Read<Material> and ReadArray<Material> in this same order.
		writer.Write(instance.material);
		writer.Write(instance.sharedMaterial);
		writer.Write(instance.materials);
		writer.Write(instance.sharedMaterials);
		writer.Write(instance.lightmapIndex);
		writer.Write(instance.realtimeLightmapIndex);
		writer.Write(instance.lightmapScaleOffset);
		writer.Write(instance.motionVectorGenerationMode);
		writer.Write(instance.realtimeLightmapScaleOffset);
		writer.Write(instance.lightProbeUsage);
		writer.Write(instance.lightProbeProxyVolumeOverride);
		writer.Write(instance.probeAnchor);
		writer.Write(instance.reflectionProbeUsage);
		writer.Write(instance.sortingLayerName);
		writer.Write(instance.sortingLayerID);
		writer.Write(instance.sortingOrder);
		writer.Write(instance.lightmapScaleOffset);
		writer.Write(instance.probeAnchor);
		writer.Write(instance.shadowCastingMode);
		writer.Write(instance.lightProbeUsage);
        // GetPositions fills the array; the array is written, as Read takes it back with
        // ReadArray<Vector3>.
        Vector3[] posArray = new Vector3[instance.positionCount];
        instance.GetPositions(posArray);
        writer.Write(posArray);
    }

    public override object Read(ES2Reader reader)
    {
        // GetOrCreate supplies the target, and the overload below does the field-by-field work, so
        // both read paths share one order.
        LineRenderer instance = ES2Type.GetOrCreate<LineRenderer>();
        Read(reader, instance);
        return instance;
    }

    public override void Read(ES2Reader reader, object c)
    {
        // The target must already be a LineRenderer, else the cast throws before any value is
        // taken from the reader.
        LineRenderer instance = (LineRenderer)c;
        instance.startWidth = reader.Read<Single>();
        instance.endWidth = reader.Read<Single>();
        instance.widthMultiplier = reader.Read<Single>();
        instance.startColor = reader.Read<Color>();
        instance.endColor = reader.Read<Color>();
        instance.colorGradient = reader.Read<Gradient>();
        // The stored count is assigned here, while the points themselves come last, after every
        // renderer setting has been read.
        instance.positionCount = reader.Read<Int32>();
        instance.useWorldSpace = reader.Read<Boolean>();
        instance.loop = reader.Read<Boolean>();
        instance.numCornerVertices = reader.Read<Int32>();
        instance.numCapVertices = reader.Read<Int32>();
        instance.textureMode = reader.Read<LineTextureMode>();
		instance.alignment = reader.Read<LineAlignment>();
		instance.enabled = reader.Read<Boolean>();
		instance.shadowCastingMode = reader.Read<UnityEngine.Rendering.ShadowCastingMode>();
		instance.receiveShadows = reader.Read<Boolean>();
		instance.material = reader.Read<Material>();
		instance.sharedMaterial = reader.Read<Material>();
		instance.materials = reader.ReadArray<Material>();
		instance.sharedMaterials = reader.ReadArray<Material>();
		instance.lightmapIndex = reader.Read<Int32>();
		instance.realtimeLightmapIndex = reader.Read<Int32>();
		instance.lightmapScaleOffset = reader.Read<Vector4>();
		instance.motionVectorGenerationMode = reader.Read<MotionVectorGenerationMode>();
		instance.realtimeLightmapScaleOffset = reader.Read<Vector4>();
		instance.lightProbeUsage = reader.Read<UnityEngine.Rendering.LightProbeUsage>();
		instance.lightProbeProxyVolumeOverride = reader.Read<GameObject>();
		instance.probeAnchor = reader.Read<Transform>();
		instance.reflectionProbeUsage = reader.Read<UnityEngine.Rendering.ReflectionProbeUsage>();
		instance.sortingLayerName = reader.Read<String>();
		instance.sortingLayerID = reader.Read<Int32>();
		instance.sortingOrder = reader.Read<Int32>();
		instance.lightmapScaleOffset = reader.Read<Vector4>();
		instance.probeAnchor = reader.Read<Transform>();
		instance.shadowCastingMode = reader.Read<UnityEngine.Rendering.ShadowCastingMode>();
		instance.lightProbeUsage = reader.Read<UnityEngine.Rendering.LightProbeUsage>();
        // The array holds as many points as Write stored, so SetPositions refills the line with
        // the saved positions; a 3-point line comes back with its 3 points.
        Vector3[] posArray = reader.ReadArray<Vector3>();
        instance.SetPositions(posArray);
    }

    /// <summary>
    /// Passes LineRenderer to the ES2Type base so this handler is bound to that component type.
    /// </summary>
    public ES2UserType_UnityEngineLineRenderer() : base(typeof(LineRenderer)) {}
}
