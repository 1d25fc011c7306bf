/*
 * Lists three gender values, Male, Female and Other, for analytics.
 */
namespace Analytics
{
	public enum UserGenders { Male, Female, Other };
}
