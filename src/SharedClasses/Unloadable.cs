/*
 * Abstract base class that declares no members of its own.
 */
namespace SharedClasses
{
	public abstract class Unloadable
	{
	}
}
