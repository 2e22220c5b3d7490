/*
 * Holds three integer counters, zeroed by Reset, and copies them with Clone so a position can be
 * saved.
 */
namespace Library {
public class TextParseCursor	{

public int			index, y, x;

public TextParseCursor()	{
Reset();
}




public void Reset()	{

index = 0; y = 0; x = 0;
}




public TextParseCursor Clone()	{

TextParseCursor		c;

c = new TextParseCursor();
c.index = index;
c.y = y;
c.x = x;

return c;
}




}
}
