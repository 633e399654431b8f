// Stands in for the outside compression library RedGate.Compression.ZLib.dll, which can't be had.
// Package embeds it and CompressionAssemblyLoader loads it by name; no caller uses any of its
// members, so the assembly only has to exist under that name.
namespace RedGate.Compression.ZLib
{
}
