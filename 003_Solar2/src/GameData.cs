/*
 * Keeps a static registry of objectives keyed by id, each holding a name string, a description
 * string, an icon animation index and a completion flag. LoadObjectivesContent fills the registry
 * and builds AllObjectives, and it has to run once before any lookup. The getters and SetCompleted
 * throw for an unknown id and fall back to null, -1, false or doing nothing for a null entry.
 * Completion flags are copied from, and back to, the current save game's completeObjectives list.
 */
namespace Solar2
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using SpriteSheetRuntime;
	using System;
	using System.Collections.Generic;

	public class ObjectiveData
	{
		// Fields
		private static Dictionary<string, ObjectiveData> objectiveDictionary = new Dictionary<string, ObjectiveData>(20);

		public string Name;
		public string Description;
		/// <summary>
		/// Cast from a MenuSheet member, so it indexes that sheet's animations.
		/// </summary>
		public int iconAnimIndex;
		public bool IsObjectiveCompleted;
		/// <summary>
		/// Null until LoadObjectivesContent fills it with every key whose entry is not null.
		/// </summary>
		public static List<string> AllObjectives;

		// Methods
		public ObjectiveData(string name, string description, int iconAnimIndex)
		{
			this.Name = name;
			this.Description = description;
			this.iconAnimIndex = iconAnimIndex;
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate key, so a second call fails on the first id.
		/// </summary>
		public static void LoadObjectivesContent()
		{
			objectiveDictionary.Add("o_supremacy", new ObjectiveData("objective_supremacy_name", "objective_supremacy_description", (int)MenuSheet.objective_supremacy));
			objectiveDictionary.Add("o_asteroidNursery", new ObjectiveData("objective_asteroidnursery_name", "objective_asteroidnursery_description", (int)MenuSheet.objective_asteroidnursery));
			objectiveDictionary.Add("o_bigCrunch", new ObjectiveData("objective_bigcrunch_name", "objective_bigcrunch_description", (int)MenuSheet.objective_bigcrunch));
			objectiveDictionary.Add("o_betrayal", new ObjectiveData("objective_betrayal_name", "objective_betrayal_description", (int)MenuSheet.objective_betrayal));
			objectiveDictionary.Add("o_superClock", new ObjectiveData("objective_superclock_name", "objective_superclock_description", (int)MenuSheet.objective_superclock));
			objectiveDictionary.Add("o_elite", new ObjectiveData("objective_elite_name", "objective_elite_description", (int)MenuSheet.objective_elite));
			objectiveDictionary.Add("o_entity", new ObjectiveData("objective_entity_name", "objective_entity_description", (int)MenuSheet.objective_entity));
			objectiveDictionary.Add("o_speedCycle", new ObjectiveData("objective_speedcycle_name", "objective_speedcycle_description", (int)MenuSheet.objective_speedcycle));
			objectiveDictionary.Add("o_overCrowding", new ObjectiveData("objective_overcrowding_name", "objective_overcrowding_description", (int)MenuSheet.objective_overcrowding));
			objectiveDictionary.Add("o_flyingBlind", new ObjectiveData("objective_flyingblind_name", "objective_flyingblind_description", (int)MenuSheet.objective_flyingblind));
			objectiveDictionary.Add("o_gentle", new ObjectiveData("objective_gentle_name", "objective_gentle_description", (int)MenuSheet.objective_gentle));
			objectiveDictionary.Add("o_ninja", new ObjectiveData("objective_ninja_name", "objective_ninja_description", (int)MenuSheet.objective_ninja));
			objectiveDictionary.Add("o_iGotThis", new ObjectiveData("objective_igotthis_name", "objective_igotthis_description", (int)MenuSheet.objective_igotthis));
			objectiveDictionary.Add("o_hoboStar", new ObjectiveData("objective_hoboStar_name", "objective_hoboStar_description", (int)MenuSheet.objective_hobostar));
			objectiveDictionary.Add("o_imLate", new ObjectiveData("objective_imlate_name", "objective_imlate_description", (int)MenuSheet.objective_imlate));
			objectiveDictionary.Add("o_phantom", new ObjectiveData("objective_phantom_name", "objective_phantom_description", (int)MenuSheet.objective_phantom));
			objectiveDictionary.Add("o_kitties", new ObjectiveData("objective_kitties_name", "objective_kitties_description", (int)MenuSheet.objective_kitties));
			objectiveDictionary.Add("o_lost", new ObjectiveData("objective_lost_name", "objective_lost_description", (int)MenuSheet.objective_lost));
			objectiveDictionary.Add("o_grindStar", new ObjectiveData("objective_grindstar_name", "objective_grindstar_description", (int)MenuSheet.objective_grindstar));
			objectiveDictionary.Add("o_iDontSuck", new ObjectiveData("objective_idontsuck_name", "objective_idontsuck_description", (int)MenuSheet.objective_idontsuck));
			objectiveDictionary.Add("o_darkChampion", new ObjectiveData("objective_darkchampion_name", "objective_darkchampion_description", (int)MenuSheet.objective_darkchampion));
			objectiveDictionary.Add("o_masterThief", new ObjectiveData("objective_masterthief_name", "objective_masterthief_description", (int)MenuSheet.objective_masterthief));
			objectiveDictionary.Add("o_challengeNovice", new ObjectiveData("objective_challengenovice_name", "objective_challengenovice_description", (int)MenuSheet.objective_challengenovice));
			objectiveDictionary.Add("o_challengePro", new ObjectiveData("objective_challengepro_name", "objective_challengepro_description", (int)MenuSheet.objective_challengepro));
			objectiveDictionary.Add("o_snowFight", new ObjectiveData("objective_snowfight_name", "objective_snowfight_description", (int)MenuSheet.objective_challengepro));
			// Sized to the dictionary's count so it fills without growing.
			AllObjectives = new List<string>(objectiveDictionary.Count);
			foreach (KeyValuePair<string, ObjectiveData> pair in objectiveDictionary)
			{
				if (pair.Value != null)
				{
					AllObjectives.Add(pair.Key);
				}
			}
		}

		public static bool IsCompleted(string name)
		{
			if (!objectiveDictionary.ContainsKey(name))
			{
				// An unknown id throws, unlike a null entry below, which quietly gives false.
				throw new Exception("Objective/Achievement not found in dictionary: " + name);
			}
			if (objectiveDictionary[name] == null)
			{
				return false;
			}
			return objectiveDictionary[name].IsObjectiveCompleted;
		}

		/// <summary>
		/// Overwrites every flag: ids present in the save's completeObjectives become true and all
		/// others false, so in-memory completions missing from the save are lost.
		/// </summary>
		public static void LoadObjectivesFromSavegame()
		{
			foreach (KeyValuePair<string, ObjectiveData> pair in objectiveDictionary)
			{
				if (Main.CurrentSaveGame.completeObjectives.Contains(pair.Key))
				{
					pair.Value.IsObjectiveCompleted = true;
				}
				else
				{
					pair.Value.IsObjectiveCompleted = false;
				}
			}
		}

		/// <summary>
		/// Rebuilds the save's list from the flags. After Clear, each completed id is added once
		/// and incomplete ones are left out.
		/// </summary>
		public static void SaveObjectivesToSavegame()
		{
			Main.CurrentSaveGame.completeObjectives.Clear();
			foreach (KeyValuePair<string, ObjectiveData> pair in objectiveDictionary)
			{
				if (pair.Value.IsObjectiveCompleted)
				{
					if (!Main.CurrentSaveGame.completeObjectives.Contains(pair.Key))
					{
						Main.CurrentSaveGame.completeObjectives.Add(pair.Key);
					}
				}
				else if (Main.CurrentSaveGame.completeObjectives.Contains(pair.Key))
				{
					Main.CurrentSaveGame.completeObjectives.Remove(pair.Key);
				}
			}
		}

		public static string GetDescription(string name)
		{
			if (!objectiveDictionary.ContainsKey(name))
			{
				throw new Exception("Objective/Achievement not found in dictionary: " + name);
			}
			if (objectiveDictionary[name] == null)
			{
				return null;
			}
			return objectiveDictionary[name].Description;
		}

		public static int GetIcon(string name)
		{
			if (!objectiveDictionary.ContainsKey(name))
			{
				throw new Exception("Objective/Achievement not found in dictionary: " + name);
			}
			if (objectiveDictionary[name] == null)
			{
				return -1;
			}
			return objectiveDictionary[name].iconAnimIndex;
		}

		public static string GetName(string name)
		{
			if (!objectiveDictionary.ContainsKey(name))
			{
				throw new Exception("Objective/Achievement not found in dictionary: " + name);
			}
			if (objectiveDictionary[name] == null)
			{
				return null;
			}
			return objectiveDictionary[name].Name;
		}

		public static void SetCompleted(string name, bool isCompleted)
		{
			if (!objectiveDictionary.ContainsKey(name))
			{
				throw new Exception("Objective/Achievement not found in dictionary: " + name);
			}
			if (objectiveDictionary[name] == null)
			{
				return;
			}
			objectiveDictionary[name].IsObjectiveCompleted = isCompleted;
		}

		/// <summary>
		/// Same behaviour as SetCompleted, including its exception and null handling.
		/// </summary>
		public static void UpdateObjectiveData(string objectiveName, bool isCompleted)
		{
			SetCompleted(objectiveName, isCompleted);
		}
	}
}
