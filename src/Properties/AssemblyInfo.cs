using System.Runtime.InteropServices;

[assembly: Guid("6f3d2c1a-8b4e-4d7f-9a21-5c0e7b9d4f18")]
