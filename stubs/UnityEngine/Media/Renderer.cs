// Stand-in for UnityEngine's Renderer, MeshRenderer and SpriteRenderer (Unity can't be had here): nothing is drawn, only enabled is kept.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
    }
}
