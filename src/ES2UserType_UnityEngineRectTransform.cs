/*
 * Saves and restores only the hideFlags of a RectTransform; Read(reader) takes or creates the
 * component and the two-argument Read assigns the one stored value.
 */
using UnityEngine;

public class ES2UserType_UnityEngineRectTransform : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        RectTransform instance = (RectTransform)obj;
		writer.Write(instance.hideFlags);
    }

    public override object Read(ES2Reader reader)
    {
        RectTransform instance = ES2Type.GetOrCreate<RectTransform>();
        Read(reader, instance);
        return instance;
    }

    public override void Read(ES2Reader reader, object c)
    {
        RectTransform instance = (RectTransform)c;
		// Reads exactly one HideFlags value, matching the single write.
		instance.hideFlags = reader.Read<UnityEngine.HideFlags>();
    }

    public ES2UserType_UnityEngineRectTransform() : base(typeof(RectTransform)) {}
}
