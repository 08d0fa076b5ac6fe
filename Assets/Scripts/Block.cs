/*
 * Data holder for a named block with a top Y value and a list of mementos, all fixed by its
 * constructor.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Block
{
	public Block(String name, Single topY, IList<IMemento> mementos)
	{
		this.Name = name;
		this.TopY = topY;
		this.Mementos = mementos;
	}
	
	public IList<IMemento> Mementos {get;private set;}
	public Single TopY {get;private set;}
	public String Name {get;private set;}
}
