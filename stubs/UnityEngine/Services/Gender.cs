// Stand-in for UnityEngine.Analytics.Gender (Unity engine replacement, services): the user's gender as
// Unity Analytics takes it.
namespace UnityEngine.Analytics
{
	public enum Gender
	{
		Male = 0,
		Female = 1,
		Unknown = 2
	}
}
