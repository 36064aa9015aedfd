// Part of the phone platform's stand-in (see HostFileResult in Devices.cs): on a phone the
// platform's own Essentials build reads picked files; here a type generated at run time does,
// and this attribute, read by the runtime, lets it override an Essentials-internal member.
namespace System.Runtime.CompilerServices;

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class IgnoresAccessChecksToAttribute(string assemblyName) : Attribute
{
    public string AssemblyName { get; } = assemblyName;
}
