// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: how an emitter's particles
// blend with what is under them.
namespace ProjectMercury
{
	public enum EmitterBlendMode
	{
		Alpha,
		Add,
		Screen
	}
}
