/*
 * Lazily builds a shared registry of instances, each tied to an integer value and one or more
 * names, and serves lookups by value or by name. Initialize fills two synchronized hashtables
 * through AddInstance and AddInstances, and FromId and FromName trigger it on first use. Both
 * lookups are synchronized static methods, so they take the same type-wide lock and the one-time
 * initialization cannot run twice concurrently.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
namespace EncodingModes
{
	internal sealed class InstanceFactory : Identifier
	{
		private static Hashtable valueToInstance;
		private static Hashtable nameToInstance;
		private string name;
		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		internal string Name()
		{
			return name;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void Initialize()
		{
			valueToInstance = Hashtable.Synchronized(new Hashtable(29));
			nameToInstance = Hashtable.Synchronized(new Hashtable(29));
			AddInstance(0, Resources2.StringTable.GetString(16894));
			AddInstances(1, new string[]
			{
				Resources2.StringTable.GetString(16908),
				Resources2.StringTable.GetString(16930)
			});
			// Value 2 reuses the string-table entry of value 0, so the later registration replaces
			// the name mapping and a name lookup returns the value-2 instance; values 1 and 3
			// behave likewise.
			AddInstance(2, Resources2.StringTable.GetString(16894));
			AddInstances(3, new string[]
			{
				Resources2.StringTable.GetString(16908),
				Resources2.StringTable.GetString(16930)
			});
			AddInstance(4, Resources2.StringTable.GetString(16954));
			AddInstance(5, Resources2.StringTable.GetString(16976));
			AddInstance(6, Resources2.StringTable.GetString(16998));
			AddInstance(7, Resources2.StringTable.GetString(17020));
			AddInstance(8, Resources2.StringTable.GetString(17042));
			AddInstance(9, Resources2.StringTable.GetString(17064));
			AddInstance(10, Resources2.StringTable.GetString(17086));
			AddInstance(11, Resources2.StringTable.GetString(17108));
			AddInstance(12, Resources2.StringTable.GetString(17130));
			AddInstance(13, Resources2.StringTable.GetString(17154));
			// Values 14, 19 and anything above 20 are never registered.
			AddInstance(15, Resources2.StringTable.GetString(17178));
			AddInstance(16, Resources2.StringTable.GetString(17202));
			AddInstance(17, Resources2.StringTable.GetString(17226));
			AddInstance(18, Resources2.StringTable.GetString(17250));
			AddInstances(20, new string[]
			{
				Resources2.StringTable.GetString(17274),
				Resources2.StringTable.GetString(17286)
			});
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private InstanceFactory(int value, string name) : base(value)
		{
			this.name = name;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AddInstance(int value, string name)
		{
			InstanceFactory instance = new InstanceFactory(value, name);
			valueToInstance[value] = instance;
			nameToInstance[name] = instance;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AddInstances(int value, string[] names)
		{
			// Name() reports only the first alias, while every alias maps back to this single
			// instance.
			InstanceFactory instance = new InstanceFactory(value, names[0]);
			valueToInstance[value] = instance;
			for (int i = 0; i < names.Length; i++)
			{
				nameToInstance[names[i]] = instance;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
		internal static InstanceFactory FromId(int value)
		{
			if (valueToInstance == null)
			{
				Initialize();
			}
			// Values inside 0 to 899 that were never registered, such as 14, pass this check and
			// yield null.
			if (value < 0 || value >= 900)
			{
				throw new ArgumentException(Resources2.StringTable.GetString(122) + value);
			}
			return (InstanceFactory)valueToInstance[value];
		}
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
		internal static InstanceFactory FromName(string name)
		{
			if (nameToInstance == null)
			{
				Initialize();
			}
			// An unknown name also yields null.
			return (InstanceFactory)nameToInstance[name];
		}
	}
}
