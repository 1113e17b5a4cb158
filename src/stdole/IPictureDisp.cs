/*
 * Redeclares the standard OLE picture dispatch interface for type-equivalent COM interop, exposing
 * only its Handle property, dispatched as member zero.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace stdole
{
	[Guid("7BF80981-BF32-101A-8BBB-00AA00300CAB")]
	[TypeIdentifier]
	[ComImport]
	[DefaultMember("Handle")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IPictureDisp
	{
		[DispId(0)]
		int Handle { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0)] get; }
	}
}
