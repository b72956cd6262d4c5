// Stand-in for NGUI's UISprite (Tasharen): keeps the sprite's name; nothing is drawn.
public class UISprite : UIBasicSprite
{
    public string spriteName;
}
