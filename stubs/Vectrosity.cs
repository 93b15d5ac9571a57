// Stand-in for the Vectrosity line-drawing plug-in: a renderer, so only what TowerMain calls.
namespace Vectrosity
{
	public class VectorLine
	{
		public static void Destroy (ref VectorLine line) => line = null;
	}
}
