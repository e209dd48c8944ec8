/*
 * Holds one leaderboard entry as string key/value pairs and shows it on its labels and picture.
 * Each populateBar overload clears _variables and refills it, from form entries or from the four
 * given values. RefreshBar then sets position, score, name and profile picture in that order. A
 * failed position, score or picture step deactivates the whole row. The && chain short-circuits,
 * so steps after a failure are skipped, while the name step always runs and its result is ignored.
 * An NPC id shows its picture from the atlas at once; any other id shows it only when
 * OnProfilePictureDownloaded receives the texture.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/**
 * A container for player identifying information for a leaderboard bar
 *
 * Should be all filled using populateBar method
 */
public class LeaderboardRow : MonoBehaviour
{

    private const string PROFILE_PICTURE_TYPE = "square";
    private const string POINTS_LABEL_TEMPLATE = "{0} pts.";
    private const string NUMBER_LABEL_TEMPLATE = "# {0}";
    private const string FACEBOOK_KEY = "facebookID";
    private const string SCORE_KEY = "score";
    private const string POSITION_KEY = "position";
    private const string NAME_KEY = "name";

    public UILabel _numberLabel;
    public UITexture _imageLabel;
    public UILabel _nameLabel;
    public UILabel _scoreLabel;

    public UIAtlas _npcAtlas;

    /// <summary>
    /// Holds the last position that parsed successfully; a failed parse leaves the previous value
    /// in place.
    /// </summary>
    public int _position = 0; // exposed for testing only

    private Dictionary<string, string> _variables = new Dictionary<string, string>();

    public void populateBar (FormDataEntry[] rawData)
    {
        populateVariables(rawData);
        RefreshBar();
    }

    public void populateBar(int pos, int score, string name, string fbid)
    {
        populateVariables(pos, score, name, fbid);
        RefreshBar();
    }

    private void RefreshBar()
    {
        bool successful = true;
        successful = successful && setPosition();
        successful = successful && setScore();
        setName();
        successful = successful && setProfilePic();
        if (!successful) {
            gameObject.SetActive(false);
        }
    }

    private void populateVariables(FormDataEntry[] rawData)
    {
        _variables.Clear();
        if (rawData == null || rawData.Length == 0) {
            return;
        }
        for (int i = 0; i < rawData.Length; ++i) {
            if (rawData[i] == null) {
                continue;
            }
            // Dictionary.Add throws on a duplicate key, so each key may appear only once in
            // rawData.
            _variables.Add(rawData[i].key, rawData[i].value);
        }
    }

    private void populateVariables(int pos, int score, string name, string fbid)
    {
        _variables.Clear();
        // Numbers are stored as strings so both overloads feed the same setters; e.g. pos 3 is
        // stored as "3".
        _variables.Add(POSITION_KEY, pos.ToString());
        _variables.Add(SCORE_KEY, score.ToString());
        _variables.Add(NAME_KEY, name);
        _variables.Add(FACEBOOK_KEY, fbid);
    }

    private bool setPosition ()
    {
        if (!hasVariable(POSITION_KEY)) {
            _numberLabel.gameObject.SetActive(false);
            return false;
        }
        // An unparsable position fails, and a literal "-1" position fails the same way.
        int temp;
        if (!int.TryParse(_variables[POSITION_KEY], NumberStyles.Integer, CultureInfo.InvariantCulture, out temp) || temp == -1) {
            return false;
        }
        _position = temp;
        _numberLabel.gameObject.SetActive(true);
        _numberLabel.text = _position.ToString();
        return true;
    }

    private bool setScore ()
    {
        if (!hasVariable(SCORE_KEY)) {
            _scoreLabel.gameObject.SetActive(false);
            return false;
        }
        _scoreLabel.gameObject.SetActive(true);
        // The score is shown as the raw stored string, without parsing or formatting.
        _scoreLabel.text = _variables[SCORE_KEY];
        return true;
    }

    private bool setName ()
    {
        if (!hasVariable(NAME_KEY)) {
            _nameLabel.gameObject.SetActive(false);
            return false;
        }
        _nameLabel.gameObject.SetActive(true);
        _nameLabel.text = _variables[NAME_KEY];
        return true;
    }

	private bool setProfilePic()
	{
        // The image is hidden first so a picture from an earlier entry does not stay up while a
        // new download is pending. The method returns true once a request is made, before any
        // texture arrives.
        _imageLabel.gameObject.SetActive(false);

		if (!hasVariable(FACEBOOK_KEY)) {
            return false;
        }
		string fbid = _variables[FACEBOOK_KEY];
		if (GameDefines.GlobalDefines.IsNpcFacebookId(fbid)) {
			GameDefines.GlobalDefines.SetNpcProfilePic(_imageLabel, fbid, _npcAtlas);
            _imageLabel.gameObject.SetActive(true);
        } else {
			Facades<FacebookFacade>.Instance.GetProfilePic(
		        fbid,
		        PROFILE_PICTURE_TYPE,
		        OnProfilePictureDownloaded);
		}
		return true;
	}

    private void OnProfilePictureDownloaded(Texture profilePicture)
    {
        // A null texture leaves the image hidden.
        if(profilePicture == null)
        {
            return;
        }

        _imageLabel.gameObject.SetActive(true);
        _imageLabel.mainTexture = profilePicture;
        // Resets the UV rect to the whole texture, so the full picture is shown.
        _imageLabel.uvRect = new Rect (0f, 0f, 1f, 1f);
    }

    private bool hasVariable(string key)
    {
        // Null or empty values count as missing; e.g. a row given a null name hides its name
        // label.
        return _variables.ContainsKey(key) && !string.IsNullOrEmpty(_variables[key]);
    }
}
