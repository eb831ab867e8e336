using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static class VirtualizationRuntime
{
	[ThreadStatic]
	private static Stream bytecode;

	private static VirtualMachineState state;

	public static string GetBytecodeKey()
	{
		return StringDecryptor.Decrypt(523415507);
	}

	public static Stream GetBytecode()
	{
		if (VirtualizationRuntime.bytecode == null)
		{
			VirtualizationRuntime.bytecode = ResourceDecryptor.Decrypt(Assembly.GetExecutingAssembly().GetManifestResourceStream("dc5bebd1c58f42abc4365357586a7709"), Encoding.UTF8.GetBytes("BYTECODE_KEY_PLACEHOLDER"), VirtualizationRuntime.GetBytecodeKey());
		}
		return VirtualizationRuntime.bytecode;
	}

	internal static void Initialize(VirtualMachine machine)
	{
		object[] array = new object[]
		{
			machine
		};
		VirtualizationRuntime.CreateMachine().Execute(VirtualizationRuntime.GetBytecode(), "41i#5^;%=n", array);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public static VirtualMachine CreateMachine()
	{
		bool flag = false;
		if (VirtualizationRuntime.state == null)
		{
			VirtualizationRuntime.state = new VirtualMachineState();
			flag = true;
		}
		VirtualMachine machine = new VirtualMachine(VirtualizationRuntime.state);
		if (flag)
		{
			VirtualizationRuntime.Initialize(machine);
		}
		return machine;
	}
}
