/*
 * Declares an empty internal class oXL in this namespace, with no members.
 */
namespace Microsoft.Office.Core
{
	class oXL
	{
	}
}
