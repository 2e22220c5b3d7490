/*
 * Holds one parsed word; new words start unquoted and unsigned, with an empty index list, empty
 * text and type, quote character 0 and null data.
 */
namespace Library {
using System;
using System.Collections;

public class TextParseWord
{

public ArrayList	index;
public Boolean		quoted;
public char			quote;
public Boolean		signed;
public String		text;
public String		type;
public	Object		data;

public TextParseWord()	{

index = new ArrayList();
quoted = false;
quote = (char) 0;
signed = false;
text = String.Empty;
type = String.Empty;
data = null;
}




}
}
