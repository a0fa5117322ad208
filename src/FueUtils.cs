using System;

public static class FueUtils
{
	/// <summary>
	/// True when the flags hold every flag of required and none of forbidden.
	/// </summary>
	public static bool CheckFUEFlags<T>(T flags, T required, T forbidden) where T : struct, Enum
	{
		long value = Convert.ToInt64(flags);
		long must = Convert.ToInt64(required);
		return (value & must) == must && (value & Convert.ToInt64(forbidden)) == 0;
	}
}
