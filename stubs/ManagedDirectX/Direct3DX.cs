// Stands in for the Direct3DX part of Managed DirectX (namespace Microsoft.DirectX.Direct3DX),
// which the sources only import; it holds one public type so that the namespace exists.
namespace Microsoft.DirectX.Direct3DX
{
    /// <summary>
    /// The sources only import this namespace; a namespace needs one public type to exist.
    /// </summary>
    public static class D3DX
    {
    }
}
