/*
 * Persists four layout settings and the hideFlags of a UI Text component: Write emits alignment,
 * both overflow modes, font style and hideFlags, and the two-argument Read assigns them back in
 * that order after Read(reader) takes or creates the component.
 */
using UnityEngine;

public class ES2UserType_UnityEngineUIText : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        UnityEngine.UI.Text instance = (UnityEngine.UI.Text)obj;
		writer.Write(instance.alignment);
		writer.Write(instance.horizontalOverflow);
		writer.Write(instance.verticalOverflow);
		writer.Write(instance.fontStyle);
		writer.Write(instance.hideFlags);
    }

    public override object Read(ES2Reader reader)
    {
        UnityEngine.UI.Text instance = ES2Type.GetOrCreate<UnityEngine.UI.Text>();
        Read(reader, instance);
        return instance;
    }

    public override void Read(ES2Reader reader, object c)
    {
        UnityEngine.UI.Text instance = (UnityEngine.UI.Text)c;
		// Order and types must match Write entry for entry, since the reader has no field names to
		// realign by.
		instance.alignment = reader.Read<UnityEngine.TextAnchor>();
		instance.horizontalOverflow = reader.Read<UnityEngine.HorizontalWrapMode>();
		instance.verticalOverflow = reader.Read<UnityEngine.VerticalWrapMode>();
		instance.fontStyle = reader.Read<UnityEngine.FontStyle>();
		instance.hideFlags = reader.Read<UnityEngine.HideFlags>();
    }

    public ES2UserType_UnityEngineUIText() : base(typeof(UnityEngine.UI.Text)) {}
}
