using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The achievements and their state, saved as one JSON string by Achievements.
/// </summary>
public class AchievementJSON
{
    public List<Achieve> achiev = new List<Achieve>();

    public class Achieve
    {
        public string id;
        public bool complete;
        // Registrations counted so far; Achievements completes the achievement at its goal.
        public int progress;

        // Texts come from the terms "<id>Title" and "<id>Description" and are not saved.
        [JsonIgnore] public string title { get { return TF.GetEcoText(id + "Title"); } }
        [JsonIgnore] public string description { get { return TF.GetEcoText(id + "Description"); } }
    }
}
