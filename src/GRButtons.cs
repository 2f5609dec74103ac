/*
 * Holds a menu button's label, the MenuAction it triggers and an integer argument for that action,
 * as plain settable properties.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace selbevex
{
    public class GRButtons
    {
        public string Text { get; set; }
        public MenuAction Action { get; set; }
        public int Argument { get; set; }
    }
}
