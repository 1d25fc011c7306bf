// Stand-in for UnityEngine.PhysicMaterial (Unity engine replacement, physics): a named surface asset; it changes nothing as there are no contacts.
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public PhysicMaterial()
		{
		}

		public PhysicMaterial(string name)
		{
			this.name = name;
		}
	}
}
