// Stand-in for the shared part of Plugin.Permissions: the namespaces the shared code imports. Its Android part
// (PermissionsImplementation) takes Android types and lives in stubs/android.
namespace Plugin.Permissions.Abstractions
{
	public enum PermissionStatus { }
}

namespace Plugin.Permissions
{
	public static class CrossPermissions { }
}
