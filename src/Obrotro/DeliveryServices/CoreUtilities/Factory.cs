/*
 * Creates an instance of T from a type name. Without AssemblyPath, the name is resolved through
 * Type.GetType; otherwise the assembly file is loaded and searched. Set Typename, and AssemblyPath
 * if needed, before calling Create.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace Obrotro.DeliveryServices.CoreUtilities
{
	public class Factory<T> where T : class
	{
		public string AssemblyPath { get; set; }
		public string Typename { get; set; }

		public T Create(object[] parameters)
		{
			Trace.WriteLine("Factory::Create");
			Trace.WriteLine(string.Format("Typename is {0}", Typename));
			Trace.WriteLine(string.Format("AssemblyPath is {0}", AssemblyPath));

			if (string.IsNullOrEmpty(Typename))
				throw new Exception("Typename");

			Type type;
			if (string.IsNullOrEmpty(AssemblyPath))
			{
				type = Type.GetType(Typename);
			}
			else
			{
				Assembly assembly = Assembly.LoadFrom(AssemblyPath);
				type = assembly.GetType(Typename);
			}

			if (type != null)
			{
				Trace.WriteLine("Factory::Create Type is: " + type.AssemblyQualifiedName);

				// A null or empty argument array uses the parameterless constructor, and `as`
				// yields null when the created object is not a T.
				if ((parameters == null) || (parameters.Length == 0))
				{
					return Activator.CreateInstance(type) as T;
				}
				else
				{
					return Activator.CreateInstance(type, parameters) as T;
				}
			}
			

			Trace.WriteLine("Factory::Create Type is null. Returning null");

			return null;
		}
	}
}
