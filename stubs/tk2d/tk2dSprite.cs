// Stand-in for tk2d's sprite: a plain sprite of the shared collection (all behaviour is in tk2dBaseSprite).
public class tk2dSprite : tk2dBaseSprite
{
}
