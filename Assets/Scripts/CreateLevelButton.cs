/*
 * Adds an on-screen button that snapshots the current scene into a level chunk file. On click it
 * visits every scene GameObject and skips the player, HUD and helper objects by name. For each
 * remaining object it records the name and its position measured up from the ground. The records
 * are sorted by height and wrapped in a Block with the scene name and the highest height. The
 * Block is written with BinaryFormatter into Resources/SerializadedLevels, where LevelLoader reads
 * it back.
 */
using System.IO;
using UnityEngine;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

public class CreateLevelButton : MonoBehaviour {
		
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void OnGUI(){
		if (GUI.Button(new Rect(0, 0, 100, 20), "Create Level")){
			// Negating the ground's y makes every saved height relative to the ground: with the
			// ground at -5, an object at 3 is saved at 8.
			float y = -GameObject.Find("Ground").transform.position.y;
			float top = 0;
			Object[] objects = FindSceneObjectsOfType(typeof(GameObject));
			IList<IMemento> mementos = new List<IMemento>();
			SortedList<float, IMemento> mementosOrdered = new SortedList<float, IMemento>();
			foreach(Object element in objects){
				string name = element.name;
				if (name != "Goat"
					&& !name.StartsWith("Projectile")
					&& name != "CreateLevelButton"
					&& !name.StartsWith("Score")
					&& !name.StartsWith("AttachPoint")
					&& name != "fire_point"
					&& name != "Main Camera"
					&& name != "Ground"
					&& name != "GroundScoreReference"
					&& name != "SpriteAnimationPump"
					&& !name.StartsWith("DistanceCalculator")
				    && !name.StartsWith("FPS_Counter")
				    && !name.StartsWith("Restart")
				    && !name.StartsWith("PauseButton")
				    && !name.StartsWith("GoogleAnalytics")){
					GameObject gameObject = (GameObject) element;
					ElementMemento memento = new ElementMemento(name);
					float originalX = gameObject.transform.position.x;
					float originalY = gameObject.transform.position.y + y;
					MovableEntity movableEntity = gameObject.GetComponent<MovableEntity>();
					// Movable objects are saved at their start point rather than wherever they
					// currently are, so the chunk reloads them at the beginning of their path.
					if (movableEntity != null){
						memento.Mementos.Add(typeof(MovableEntityMemento), new MovableEntityMemento(
						                                                 movableEntity.speed,
					                                                     movableEntity.sideType,
					                                                     movableEntity.doHorizontalFlip,
					                                                     movableEntity.paceUp,
					                                                     movableEntity.paceDown,
					                                                     movableEntity.startX,
					                                                     movableEntity.startY + y
					                                                     ));
						originalX = movableEntity.startX;
						originalY = movableEntity.startY + y;
					}
					memento.Y = originalY;
					memento.Mementos.Add(typeof(PositionMemento), new PositionMemento(new Vector3(originalX, originalY, 0)));
					float spaceCounter = 0;
					// SortedList.Add throws on a repeated key, so equal heights are nudged apart:
					// two objects at 4 become keys 4 and 4.0001, while memento.Y keeps the
					// unnudged value.
					while(mementosOrdered.ContainsKey(originalY + spaceCounter)){
						spaceCounter += 0.0001F;
					}
					
					mementosOrdered.Add(originalY + spaceCounter, memento);
					
					// top starts at 0, so a chunk whose objects all sit below the ground reports a
					// height of 0.
					top = Mathf.Max(originalY, top);
					Debug.Log("Saving " + name + " y = " + originalY);
				}
			}
			
			foreach(KeyValuePair<float, IMemento> memento in mementosOrdered){
				mementos.Add(memento.Value);
			}
			// LevelLoader parses the first two characters of this file name as the level bucket,
			// so the scene name must begin with a two-digit number from 00 to 10.
			string path = Application.dataPath+"/Resources/SerializadedLevels/"+Application.loadedLevelName+".bytes";
			FileStream writerFileStream = File.OpenWrite(path);
			Block block = new Block(Application.loadedLevelName, top, mementos);
			BinaryFormatter serializer = new BinaryFormatter();
			serializer.Serialize(writerFileStream, block);
			writerFileStream.Close();
		}
	}
}
