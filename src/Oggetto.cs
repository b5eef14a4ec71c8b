using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Dragonball
{
    public class Oggetto
    {
        public Texture2D texture = null;
        public Vector2 posizione = Vector2.Zero;
        public float direzione = 0;
        public float velocità = 0;
        public Vector2 origine = Vector2.Zero;
        public Color colore = Color.White;
        public bool vivo = false;
        /// <summary>
        /// A hit takes one life while more than one is left and removes the enemy on its last, so
        /// the default 2 takes two hits.
        /// </summary>
        public int vite = 2;
    }
}
