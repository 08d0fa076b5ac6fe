/*
 * Yields an endless sequence of level numbers from 1 to 10, each drawn at random from a weight
 * row. The row shifts toward higher levels as draws accumulate. Each MoveNext picks an index from
 * the current row, and after enough draws it advances to the next row.
 */
using System;
using System.Collections.Generic;
using System.Collections;

public class PercentageLevelsProgression : IEnumerator<int> {
	private int current;
	private int times;
	private int level;
	private Random rnd;
	private IList<int> numberOfTimes;
	private IList< IList<float> > progression;
	
	
	IList<int> NumberOfTimes{
		get{
			if (numberOfTimes == null){
				// Draws allowed per row before moving on. The check uses >, so row 0 serves three
				// draws, and the last entry can never be exceeded, so row 9 is kept forever.
				numberOfTimes = new int[]{2, 2, 4, 6, 20, 20, 20, 20, 20, int.MaxValue};
			}
			return numberOfTimes;
		}
	}
	
	IList<IList<float>> Progression{
		get{
			if (progression == null){
				progression = new List<IList<float>>();
				// Row index is the current row and column index plus one is the level returned;
				// each row's weights sum to 1.
				progression.Add(new float[]{ 1f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f });
				progression.Add(new float[]{ 0f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f });
				progression.Add(new float[]{ 0f, 0.4f, 0.6f, 0f, 0f, 0f, 0f, 0f, 0f, 0f });
				progression.Add(new float[]{ 0f, 0.2f, 0.3f, 0.5f, 0f, 0f, 0f, 0f, 0f, 0f });
				progression.Add(new float[]{ 0f, 0f, 0.2f, 0.3f, 0.5f, 0f, 0f, 0f, 0f, 0f });
				progression.Add(new float[]{ 0f, 0f, 0f, 0.2f, 0.3f, 0.5f, 0f, 0f, 0f, 0f });
				progression.Add(new float[]{ 0f, 0f, 0f, 0.1f, 0.2f, 0.2f, 0.5f, 0f, 0f, 0f });
				progression.Add(new float[]{ 0f, 0f, 0f, 0f, 0.1f, 0.2f, 0.2f, 0.5f, 0f, 0f });
				progression.Add(new float[]{ 0f, 0f, 0f, 0f, 0f, 0.1f, 0.2f, 0.2f, 0.5f, 0f });
				progression.Add(new float[]{ 0f, 0f, 0f, 0f, 0f, 0f, 0.1f, 0.2f, 0.2f, 0.5f });
			}
			return progression;
		}
	}
	
	public PercentageLevelsProgression(){
		this.rnd = new Random();
		Reset();
	}
	
	object IEnumerator.Current{
		get{
			return this.current + 1;
		}
	}
	int IEnumerator<int>.Current{
		get{
			return this.current + 1;
		}
	}

	public bool MoveNext(){
			float value = (float) this.rnd.NextDouble();
			float lastProgressionValue = -1;
			// Walks the cumulative weights: with row {0, 0.4, 0.6} and a draw of 0.5, index 1
			// covers (0, 0.4] and misses, while index 2 covers (0.4, 1.0] and is chosen, so
			// Current returns 3.
			for(int index = 0; index < Progression[level].Count; index++){
				float progressionValue = Progression[level][index];
				if ((progressionValue > 0) && (value > lastProgressionValue) && (value <= Math.Max(0, lastProgressionValue) + progressionValue)){
					current = index;
					break;
				}
				lastProgressionValue = Math.Max(0, lastProgressionValue) + progressionValue;
			}
		// The row advances after the draw, so the draw that triggers the advance still used the
		// old row.
		this.times++;
		if (this.times > NumberOfTimes[this.level]){
			this.times = 0;
			this.level++;
		}
		return true;
	}
	
	public void Reset(){
		this.times = 0;
		this.level = 0;
	}
	
	public void Dispose(){
		
	}
}
