/*
 * Streams an endless upward level out of prebuilt chunks and reuses game objects through per-name
 * pools. Start loads every serialized Block into eleven buckets keyed by the first two digits of
 * its file name. It then fills the pools, queues the first chunk and spawns everything near the
 * player. Each frame, Update spawns at most one queued element once it comes within reach above
 * the player. When the player climbs past the base of the latest chunk, Update queues another,
 * with NextLevel choosing the bucket. Create and Dispose move objects in and out of the pools.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

public class LevelLoader : MonoBehaviour{
	/// <summary>
	/// Idle objects per pool key; Create takes from it and Dispose refills it.
	/// </summary>
	public IDictionary<string,Queue<GameObject>> buffer = new Dictionary<string, Queue<GameObject> >();
	public GameObject platformSolid;
	public GameObject movablePlatform;
	public GameObject treeSpring;
	public GameObject netSpring;
	public GameObject rocket;
	public GameObject eagleRocket;
	public GameObject shieldIcon;
	public GameObject breakablePlatform;
	public GameObject vulture;
	public GameObject cloud;
	
	public GameObject rocketBox;	
	public GameObject eagleBox;
	public GameObject shieldIconBox;
	public GameObject vultureFeathers;
	public GameObject dashTargetPrefab;
	public GameObject spiderPrefab;
	public GameObject spiderBloodPrefab;

	public GameObject gameOverPrefab;
	
	private SpriteManager spriteManager;
	private String nextLevel;
	private String currentLevel;
	private GameObject goat;
	private GameObject ground;
	private float lastBaseY;
	private float baseY;
	/// <summary>
	/// Eleven buckets of chunks indexed by level number 0 to 10, filled in Start.
	/// </summary>
	private IList<IList<Block>> levels = new List<IList<Block>>();
	private BinaryFormatter formatter = new BinaryFormatter();
	private int levelCounter;
	/// <summary>
	/// Supplies level numbers 1 to 10 once the level 0 chunks are used up.
	/// </summary>
	private IEnumerator<int> PercentageLevelsProgression = new PercentageLevelsProgression();
	private IDictionary<string, GameObject> mapper;
	private GameObject gameOver;
	private GameObject hud;
	/// <summary>
	/// Pending elements paired with the base height of the chunk they came from; an element's world
	/// height is that base plus its saved Y.
	/// </summary>
	private Queue<KeyValuePair<float,ElementMemento>> queue = new Queue<KeyValuePair<float, ElementMemento>>();
	private System.Random rnd = new System.Random((int)DateTime.Now.Ticks);
	/// <summary>
	/// Elements spawn once they are within this many units above the player; Start uses twice this
	/// to fill the first view.
	/// </summary>
	private float creationHeight = 120F;
	private GameObject dashTarget;
	private PackedSprite fadeInBackground;
	private float fadeSpeed = 0.8f;
	private float alpha = 1.0f;

	/// <summary>
	/// Built on first use, after the inspector has assigned the prefabs; its keys are the element
	/// names saved in chunk files.
	/// </summary>
	private IDictionary<string, GameObject> Mapper{
		get{
			if (mapper == null){
				mapper = new Dictionary<string, GameObject>();
				mapper.Add("Platform_Solid", platformSolid);
				mapper.Add("TreeSpring", treeSpring);
				mapper.Add("NetSpring", netSpring);
				mapper.Add("Rocket", rocket);
				mapper.Add("EagleRocket", eagleRocket);
				mapper.Add("Movable_Platform", movablePlatform);
				mapper.Add("Shield_Icon", shieldIcon);
				mapper.Add("Breakable_Platform", breakablePlatform);
				mapper.Add("Vulture", vulture);
				mapper.Add("Cloud", cloud);
				mapper.Add("RocketBox", rocketBox);
				mapper.Add("EagleBox", eagleBox);
				mapper.Add("Shield_IconBox", shieldIconBox);
				mapper.Add("VultureFeathers", vultureFeathers);
				mapper.Add("Spider", spiderPrefab);
				mapper.Add("SpiderBlood", spiderBloodPrefab);
			}
			return mapper;
		}
	}
	
	/// <summary>
	/// Reading this getter has side effects: it activates the game over panel and every child
	/// except the one checked by name.
	/// </summary>
	public GameObject GameOver{
		get{
			gameOver.active = true;
			for(int index = 0; index < gameOver.transform.GetChildCount(); index++){
				GameObject child = gameOver.transform.GetChild(index).gameObject;
				if (child.name != "Twitter"){
					gameOver.transform.GetChild(index).gameObject.active = true;
				}
			}
			return gameOver;
		}
	}
	
	/// <summary>
	/// Index 0 is returned while any level 0 chunk is left; GetBlock removes each one it hands out,
	/// so the progression takes over once they are used.
	/// </summary>
	private int NextLevel(){
		if (levels[0].Count > 0){
			return 0;
		} else {
			PercentageLevelsProgression.MoveNext();
			return PercentageLevelsProgression.Current;
		}
	}
	// Use this for initialization
	void Start () {
		hud = GameObject.Find("HUD_Camera");
		hud.active = false;
		
		fadeInBackground = GameObject.Find("FadeInBackground").GetComponent<PackedSprite>();
		
		CreateGameOver();
		
		WillHaveSound();
		
		spriteManager = GameObject.Find("SpriteManager").GetComponent<SpriteManager>();
		
		// Chunk file names must start with two digits from 00 to 10; int.Parse and the bucket
		// index run outside the try below, so any other name stops Start.
		for(int index = 0; index < 11; index++){
			levels.Add(new List<Block>());
		}
		
		goat = GameObject.Find("Goat");
		PackedSprite sprite = goat.GetComponent<PackedSprite>();
		sprite.manager = spriteManager;
		sprite.Managed = true;
		sprite.drawLayer = 30;
		spriteManager.AddSprite(goat);
		
		ground = GameObject.Find("Ground");
		PackedSprite groundSprite = ground.GetComponent<PackedSprite>();
		groundSprite.manager = spriteManager;
		groundSprite.Managed = true;
		groundSprite.drawLayer = 10;
		spriteManager.AddSprite(ground);
		
		UnityEngine.Object[] levelsFiles = Resources.LoadAll("SerializadedLevels");
		
		foreach (UnityEngine.Object file in levelsFiles){
			int levelNumber = int.Parse(file.name.Substring(0, 2));
			if (file is TextAsset){
				TextAsset textAsset = (TextAsset) file;
				Stream readerFileStream = new MemoryStream(textAsset.bytes);
				// A file that fails to deserialize is logged and skipped, and the remaining files
				// still load.
				try{
					Block block = (Block) formatter.Deserialize(readerFileStream);
					levels[levelNumber].Add(block);
				}catch(Exception exc){
					Debug.Log("error on:" + file.name + "\n" + exc);
				}
				readerFileStream.Close();
			}
		}
		
		// PreInstantiante registers sprites with spriteManager, so it must follow that lookup; the
		// first chunk then spawns out of the warmed pools.
		PreInstantiante();
		InstantiateBlock(GetBlock(NextLevel()));
		// Fills the first view eagerly, up to 240 units above the player, instead of one element
		// per frame as Update does.
		while(queue.Count > 0 && queue.Peek().Value.Y + queue.Peek().Key < goat.transform.position.y + creationHeight*2){
			InstantiateElement(queue.Dequeue());
		}
		
		hud.active = true;
	}
	
	/// <summary>
	/// A missing preference reads as 0, so sound starts on; only a stored 1 mutes the listener.
	/// </summary>
	private void WillHaveSound(){
		bool isMute = PlayerPrefs.GetInt(PlayerPrefsKeys.IsMute.ToString(), 0) == 1;
		int volume;
		if (isMute){
			volume = 0;
		} else {
			volume = 1;
		}
		AudioListener.volume = volume;
	}
	
	/// <summary>
	/// Builds the game over panel once, parked at y = -1000 with its own sprite manager, then hides
	/// it and every child until GameOver is read.
	/// </summary>
	private void CreateGameOver(){
		gameOver = (GameObject) Instantiate(gameOverPrefab, new Vector3(0, -1000, 0), Quaternion.identity);
		SpriteManager GUIManager = gameOver.transform.Find("GUI_SpriteManager").GetComponent<SpriteManager>();
		
		PackedSprite background = gameOver.transform.Find("Background").GetComponent<PackedSprite>();
		background.manager = GUIManager;
		background.Managed = true;
		background.drawLayer = 0;
		GUIManager.AddSprite(background);
		
		UIButton retryButton = gameOver.transform.Find("Retry").GetComponent<UIButton>();
		// Each button on the panel calls into the panel's GameOver component.
		retryButton.scriptWithMethodToInvoke = gameOver.GetComponent<GameOver>();
		retryButton.manager = GUIManager;
		retryButton.Managed = true;
		retryButton.drawLayer = 1;
		GUIManager.AddSprite(retryButton);
		
		UIButton MenuButton = gameOver.transform.Find("Menu").GetComponent<UIButton>();
		MenuButton.scriptWithMethodToInvoke = gameOver.GetComponent<GameOver>();
		MenuButton.manager = GUIManager;
		MenuButton.Managed = true;
		MenuButton.drawLayer = 1;
		GUIManager.AddSprite(MenuButton);
		
		UIButton twitterButton = gameOver.transform.Find("Twitter").GetComponent<UIButton>();
		twitterButton.scriptWithMethodToInvoke = gameOver.GetComponent<GameOver>();
		twitterButton.manager = GUIManager;
		twitterButton.Managed = true;
		twitterButton.drawLayer = 1;
		GUIManager.AddSprite(twitterButton);
		
		UIButton facebookButton = gameOver.transform.Find("Facebook").GetComponent<UIButton>();
		facebookButton.scriptWithMethodToInvoke = gameOver.GetComponent<GameOver>();
		facebookButton.manager = GUIManager;
		facebookButton.Managed = true;
		facebookButton.drawLayer = 1;
		GUIManager.AddSprite(facebookButton);
		
		UITextField nameTextField = gameOver.transform.Find("NameTextField").GetComponent<UITextField>();
		nameTextField.manager = GUIManager;
		nameTextField.Managed = true;
		nameTextField.drawLayer = 1;
		GUIManager.AddSprite(nameTextField);
		
		gameOver.active = false;
		for(int index = 0; index < gameOver.transform.GetChildCount(); index++){
			gameOver.transform.GetChild(index).gameObject.active = false;
		}
	}
	
	private void PreInstantiante(){
		// The dash target is a single shared instance; Create returns it for the name DashTarget
		// instead of using a pool.
		dashTarget = (GameObject) Instantiate(dashTargetPrefab, new Vector3(0, -1000, 0), Quaternion.identity);
		PackedSprite sprite = dashTarget.GetComponent<PackedSprite>();
		sprite.manager = spriteManager;
		sprite.Managed = true;
		sprite.drawLayer = 21;
		spriteManager.AddSprite(sprite);
		dashTarget.active = false;
		IList<string> names = new List<string>();
		// Warm-up counts per element name, 59 objects in all.
		for(int index = 0; index < 6; index++){
			names.Add("Breakable_Platform");
		}
		for(int index = 0; index < 8; index++){
			names.Add("Cloud");
		}
		for(int index = 0; index < 2; index++){
			names.Add("EagleRocket");
		}
		for(int index = 0; index < 5; index++){
			names.Add("Movable_Platform");
		}
		for(int index = 0; index < 1; index++){
			names.Add("NetSpring");
		}
		for(int index = 0; index < 15; index++){
			names.Add("Platform_Solid");
		}
		for(int index = 0; index < 2; index++){
			names.Add("Rocket");
		}
		for(int index = 0; index < 2; index++){
			names.Add("TreeSpring");
		}
		for(int index = 0; index < 3; index++){
			names.Add("Vulture");
		}
		for(int index = 0; index < 1; index++){
			names.Add("Shield_Icon");
		}
		for(int index = 0; index < 1; index++){
			names.Add("RocketBox");
		}
		for(int index = 0; index < 1; index++){
			names.Add("EagleBox");
		}
		for(int index = 0; index < 1; index++){
			names.Add("Shield_IconBox");
		}
		for(int index = 0; index < 5; index++){
			names.Add("VultureFeathers");
		}
		for(int index = 0; index < 3; index++){
			names.Add("SpiderBlood");
		}
		for(int index = 0; index < 3; index++){
			names.Add("Spider");
		}
		
		// Every object is created before any is disposed; disposing inside this loop would let
		// Create hand the same object back, leaving one instance per name.
		IList<GameObject> objects = new List<GameObject>();
		foreach(string name in names){
			objects.Add(Create(name));
		}
		
		foreach(GameObject go in objects){
			// Exploding boxes keep their sprites on child objects, so those are hidden as well.
			if (go.tag == "ExplodeBox"){
				for(int index = 0; index < go.transform.GetChildCount(); index++){
					GameObject child = go.transform.GetChild(index).gameObject;
					child.active = false;
				}
			}
			go.active = false;
			Dispose(go);
		}
	}
	
	/// <summary>
	/// Level -1 cycles through the buckets in turn and skips empty ones; any other level must name
	/// a bucket holding at least one chunk, from which one is picked at random.
	/// </summary>
	private Block GetBlock(int level){
		if (level == -1){
			do{
				level = levelCounter;
				levelCounter = (levelCounter + 1)%11;
			} while(levels[level].Count == 0);
		}
		Block block = levels[level][this.rnd.Next(levels[level].Count)];
		if (level == 0){
			levels[level].Remove(block);
		}
		return block;
	}
	
	private void InstantiateBlock(Block block){
		// currentLevel takes the name of the previously queued chunk and nextLevel this one's, so
		// currentLevel is null until a second chunk is queued.
		currentLevel = nextLevel;
		nextLevel = block.Name;
		IList<IMemento> mementos = block.Mementos;
		foreach(IMemento memento in mementos){
			if (memento is ElementMemento){
				ElementMemento elementMemento = (ElementMemento) memento;
				// Each element carries the chunk's base height; mementos of other types are
				// ignored.
				queue.Enqueue(new KeyValuePair<float, ElementMemento>(baseY, elementMemento));
			}
		}
		
		// Chunks stack: with baseY at 0 and a TopY of 50, this chunk's elements sit on 0, the next
		// chunk starts at 50, and lastBaseY keeps 0 for Update's check.
		lastBaseY = baseY;
		baseY += block.TopY;
	}
	
	private void InstantiateElement(KeyValuePair<float, ElementMemento> kvp){
		try{
			PositionMemento position = (PositionMemento) kvp.Value.Mementos[typeof(PositionMemento)];
			// Elements whose height is already more than half the screen height below the player
			// are dropped without spawning.
			if (kvp.Key + position.y > goat.transform.position.y - Screen.height/2){
				GameObject element = Create(kvp.Value.Name);
				element.active = true;
				element.transform.position = new Vector3(position.x, kvp.Key + position.y, 0);
				// Movable elements are placed at their saved start point, which replaces the plain
				// position set above.
				if (kvp.Value.Mementos.ContainsKey(typeof(MovableEntityMemento))){
					MovableEntityMemento movableMemento = (MovableEntityMemento) kvp.Value.Mementos[typeof(MovableEntityMemento)];
					MovableEntity movable = element.GetComponent<MovableEntity>();
					movable.speed = movableMemento.Speed;
					movable.sideType = movableMemento.SideType;
					movable.doHorizontalFlip = movableMemento.DoHorizontalFlip;
					movable.paceUp = movableMemento.PaceUp;
					movable.paceDown = movableMemento.PaceDown;
					element.transform.position = new Vector3(movableMemento.StartX, kvp.Key + movableMemento.StartY, 0);
				}
				// Reset lets a pooled object clear its earlier state; objects without that method
				// are unaffected.
				element.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
			}
		}catch(Exception exc){
			Debug.Log(exc);
		}
	}
	
	// Update is called once per frame
	void Update () {
		FadeIn();
		
		if (goat != null){
			// At most one element spawns per frame; only the front of the queue is checked, so
			// elements spawn in the order they were saved.
			if(queue.Count > 0 && queue.Peek().Value.Y + queue.Peek().Key < goat.transform.position.y + creationHeight){
				InstantiateElement(queue.Dequeue());
			}
			// A new chunk is queued as soon as the player rises above the base of the latest one,
			// which keeps chunks queued ahead of the player.
			if (goat.transform.position.y > lastBaseY){
				InstantiateBlock(GetBlock(NextLevel()));
			}
		}
	}
	
	public GameObject Create(String name){
		if (name == "DashTarget"){
			return dashTarget;
		}
		
		// This pool key is the name passed in, while Dispose derives its key from the clone's
		// name. Each prefab must therefore bear its Mapper key as its name for objects to return
		// to this pool.
		if (!buffer.ContainsKey(name)){
			buffer[name] = new Queue<GameObject>();
		}
		if (buffer[name].Count > 0){
			return buffer[name].Dequeue();
		} else{
			// An empty pool creates a new instance; a name absent from Mapper throws here.
			GameObject gameObject = (GameObject) Instantiate(Mapper[name], Vector3.zero, Quaternion.identity);
			PackedSprite sprite = gameObject.GetComponent<PackedSprite>();
			if (sprite != null){
				sprite.manager = spriteManager;
				sprite.Managed = true;
				// Pickups draw on layer 22, above other elements at 20; box children use 23, the
				// dash target 21, the goat 30 and the ground 10.
				if (gameObject.tag == "Rocket" || 
					gameObject.tag == "Eagle" || 
					gameObject.tag == "ShieldIcon"){
					sprite.drawLayer = 22;
				} else {
					sprite.drawLayer = 20;
				}
				spriteManager.AddSprite(sprite);
			} else if (gameObject.tag == "ExplodeBox"){
				for(int index = 0; index < gameObject.transform.GetChildCount(); index++){
					GameObject child = gameObject.transform.GetChild(index).gameObject;
					sprite = child.GetComponent<PackedSprite>();
					sprite.manager = spriteManager;
					sprite.Managed = true;
					sprite.drawLayer = 23;
					spriteManager.AddSprite(sprite);
				}
			}
			return gameObject;
		}
	}
	
	public void Dispose(GameObject go){
		// Vultures get a chance to clean up before they are pooled.
		if (go.tag == "Vulture"){
			go.GetComponent<Vulture>().onDispose();
		}
		// Instantiate appends (Clone) to the prefab name, so stripping it yields the pool key.
		// Dispose does not deactivate the object, so callers hide it first, as PreInstantiante
		// does.
		String name = go.name.Replace("(Clone)", string.Empty);
		if (!buffer.ContainsKey(name)){
			buffer[name] = new Queue<GameObject>();
		}
		buffer[name].Enqueue(go);
	}
	
	/// <summary>
	/// Returns the name of the chunk queued before the latest one, or null until two have been
	/// queued.
	/// </summary>
	public String getCurrentLevel(){
		return currentLevel;
	} 
	/// <summary>
	/// Fades the cover sprite out at 0.8 per second, about 1.25 seconds from full alpha. Once alpha
	/// reaches 0 the component is destroyed and later calls do nothing.
	/// </summary>
	public void FadeIn(){
		if(alpha > 0){
			alpha += -1 * fadeSpeed * Time.deltaTime;
			alpha = Mathf.Clamp01(alpha);
			fadeInBackground.SetColor(new Color(fadeInBackground.color.r,fadeInBackground.color.g,fadeInBackground.color.b,alpha));
			fadeInBackground.transform.position = fadeInBackground.transform.position;
			
			if (alpha == 0){
				Destroy(fadeInBackground);
			}
		}
	}
}

/// <summary>
/// Saved settings of a moving element; StartY is relative to the ground, and LevelLoader adds the
/// chunk's base height when it applies them.
/// </summary>
[System.Serializable]
public class MovableEntityMemento : IMemento { 
	public MovableEntityMemento(float speed, SideType sideType, bool doHorizontalFlip, float paceUp, float paceDown, float startX, float startY){
		this.Speed = speed;
		this.SideType = sideType;
		this.DoHorizontalFlip = doHorizontalFlip;
		this.PaceUp = paceUp;
		this.PaceDown = paceDown;
		this.StartX = startX;
		this.StartY = startY;
	}
	public float Speed { get; private set;}
	public SideType SideType { get; private set;}
	public bool DoHorizontalFlip { get; private set;}
	public float PaceUp { get; private set;}
	public float PaceDown { get; private set;}
	public float StartX { get; private set;}
	public float StartY { get; private set;}
}

/// <summary>
/// Saved x and y of an element relative to the ground; z is dropped and restored as 0.
/// </summary>
[System.Serializable]
public class PositionMemento : IMemento { 
	public PositionMemento(Vector3 position){
		this.x = position.x;
		this.y = position.y;
	}
	public float x { get; private set;}
	public float y { get; private set;}
}
