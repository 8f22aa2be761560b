// Stand-in for Mono.Android's Android.Runtime: the JNI handle ownership of a bound object's activation constructor and
// the marker on parameters whose Java int constants are bound as a C# enum.
using System;

namespace Android.Runtime
{
	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2,
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}
}
