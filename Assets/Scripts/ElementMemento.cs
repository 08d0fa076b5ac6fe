/*
 * Serializable snapshot holding a fixed name, a settable Y value, and nested mementos keyed by
 * their Type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ElementMemento : IMemento {
	public IDictionary<Type, IMemento> mementos;
	public ElementMemento(string name) {
		Name = name;
	}
	public string Name {get; private set;}
	public float Y {get; set;}

	public IDictionary<Type, IMemento> Mementos {
		get {
			// Created on first access, so this getter never returns null.
			if(mementos == null) {
				mementos = new Dictionary<Type, IMemento>();
			}
			return mementos;
		}
	}
}
