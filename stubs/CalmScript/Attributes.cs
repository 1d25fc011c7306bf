// Replacement for the script-graph framework's attributes (CalmScript stand-in): node and port metadata
// read by the graph side (Script.Bind* finds ports by their ScriptPort name).
using System;

namespace CalmScript
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ScriptNodeAttribute : Attribute
	{
		public readonly string Path;
		public readonly string Description;

		public ScriptNodeAttribute(string path, string description)
		{
			Path = path;
			Description = description;
		}

		// The class name graphs were saved under before a rename.
		public string OldClassFullName { get; set; }

		// The engine function the node wraps, for its documentation link.
		public string UnityDocsFunction { get; set; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ScriptPortAttribute : Attribute
	{
		public readonly string Name;
		public readonly string Description;

		public ScriptPortAttribute(string name, string description)
		{
			Name = name;
			Description = description;
		}
	}

	// Marks an input port that may be left unset (null) in a graph.
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class AllowNullAttribute : Attribute
	{
	}
}

namespace CalmBlue.Helpers
{
	// Declares that the marked class needs an optional package; the framework's package manager reads it.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class OptionalPackageAttribute : Attribute
	{
		public readonly string PackageName;

		public OptionalPackageAttribute(string packageName)
		{
			PackageName = packageName;
		}
	}
}
