/*
 * Resolves each serialized type by name in the executing assembly, whatever assembly was recorded,
 * so types still bind after that assembly's version changes. Empty names yield null.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;


public sealed class VersionDeserializationBinder : SerializationBinder
{
	public 
		override Type BindToType(string assemblyName, string typeName)
	{
		if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName))
		{
			//シリアライズ時に使用されたクラスと、
			//現在デシリアライズに使用するクラスのバージョンが変更されている時などで
			//デシリアライズ時に型が見つからないときは、assemblyNameを書き換える
			Type typeToDeserialize = null;
			assemblyName = Assembly.GetExecutingAssembly().FullName;
			
			// The following line of code returns the type.
			typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
			return typeToDeserialize;
		}
		return null;
	}
}
