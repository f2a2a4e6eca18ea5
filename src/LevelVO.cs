using UnityEngine;
using System.Collections.Generic;
using Amf;

/// <summary>
/// A level: its number and area, and the mode, tasks and values read from the levels data.
/// </summary>
public class LevelVO {
	public int number;
	public int area;
	public string mode;
	// Task type ids 0..8, in the order of Result's lost_reasons.
	public List<int> tasks;
	public List<int> tasks_values;
	public int[] i_b_strength;
	
	public void InitLevelData() {
		JSONObject levelsJSON = new JSONObject((Resources.Load("levels") as TextAsset).text);
		foreach(JSONObject j in levelsJSON["levels"].list) {
			if((int)j["num"].n == number) {
				mode = j["mode"].str;
				tasks = new List<int>();
				tasks_values = new List<int>();
				foreach(JSONObject t in j["tasks"].list) {
					tasks.Add((int)t.n);
				}
				foreach(JSONObject v in j["tasks_values"].list) {
					tasks_values.Add((int)v.n);
				}
			}
		}
	}
	
	public void FillData(Amf3Object data) {
		number = (int)data.Properties["number"];
		area = (int)data.Properties["area"];
	}
}
