/*
 * Marks an optional localization package and turns localized device UI on.
 */
using CalmBlue.Helpers;

[OptionalPackage( "CalmBlue.Localized" )]
public static class CalmBlueLocalizationEnabler
{
	public const bool LocalizedDeviceUI = true;
}
