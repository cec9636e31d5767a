/*
 * Row toggle for one car, helmet, level or mission in the debug tools. An Init overload fills the
 * row's texts and image, records id and item type, and sets the initial toggle. That toggle
 * already writes to the player through the parent DebugToolsBehaviour's add or remove calls.
 * Clicking flips IsToggled, and every set of IsToggled fades or restores all graphics and adds or
 * removes the item. The row subscribes to OnDebugToolsRefreshed so it re-reads player state when
 * refreshed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using QuameLio;
using System.Text;

namespace QuameLio {
    public class DebugToolsContentButton : MonoBehaviour {

        public QuameLioMissionTheme[] missionThemes;

        private int id;
        private DebugToolsContentItemType debugToolsItemType;
        private Image[] _buttonImages;
        private Text[] _buttonTexts;
        /// <summary>
        /// Starts true; the ContentInfo Init leaves it true for unlocked items without going
        /// through the setter.
        /// </summary>
        private bool _isToggeled = true;
        public bool IsToggled {
            get { return _isToggeled; }
            // Each set writes to the player, even when the value is unchanged.
            set {
                _isToggeled = value;
                Toggle(_isToggeled);
            }
        }

        public void InitContentButton(ContentInfo info, Utils.ItemType itemType) {

            CacheComponents();

            // Texts are indexed in hierarchy order from CacheComponents: the first shows the id,
            // the second the localized name.
            _buttonTexts[0].text = info.id.ToString();
            _buttonTexts[1].text = LocalizationManager.Instance.GetString(info.localizationKey);
            Sprite thumb = null;
            id = info.id;

            if(itemType == Utils.ItemType.Car) {
                thumb = GameManager.Instance.resourceManager.GetCarThumb(info.id);
                debugToolsItemType = DebugToolsContentItemType.CAR;
            } else if(itemType == Utils.ItemType.Helmet) {
                thumb = GameManager.Instance.resourceManager.GetHelmetThumb(info.id);
                debugToolsItemType = DebugToolsContentItemType.HELMET;
            } else if(itemType == Utils.ItemType.Level) {
                thumb = GameManager.Instance.resourceManager.GetLevelThumb(info.id);
                debugToolsItemType = DebugToolsContentItemType.LEVEL;
            } else {
                // An unknown type leaves the thumbnail null and debugToolsItemType at its previous
                // value.
                Debug.LogError("ERROR! sprite for given item type not found");
            }

            // Runs after id and debugToolsItemType are set, because Toggle passes them to the
            // player add or remove call.
            if(GameManager.Instance.GetUnlockedItems(itemType, info.unlockedBy).Contains(info.id)) {
                Toggle(true);
            } else {
                Toggle(false);
                _isToggeled = false;
            }

            _buttonImages[1].sprite = thumb;

            // Subscribes again every time Init runs; ReloadContentTabs drops the rows' old subscriptions.
            GetComponentInParent<DebugToolsBehaviour>().OnDebugToolsRefreshed += RefreshButton;
        }

        private void CacheComponents() {
            Button button = GetComponent<Button>();
            button.onClick.AddListener(() => { OnToggleButton(); });

            // Passing true includes inactive children; the search starts with this object itself,
            // so index 0 can be its own Image.
            _buttonImages = GetComponentsInChildren<Image>(true);
            _buttonTexts = GetComponentsInChildren<Text>(true);
        }

        public void InitContentButton(Serializer.Mission mission) {
            
            CacheComponents();

            id = mission.id;
            debugToolsItemType = DebugToolsContentItemType.MISSION;

            _buttonTexts[0].text = mission.id.ToString();

            // Ids above hardcoreMissionIdAddition are labelled as hardcore missions.
            if(mission.id > GameManager.Instance.hardcoreMissionIdAddition) {
                StringBuilder str = new StringBuilder();
                str.Append(LocalizationManager.Instance.GetString("hardcore"));
                str.Append(" ");
                str.Append(LocalizationManager.Instance.GetString(mission.missionName));
                _buttonTexts[1].text = str.ToString();
            } else {
                _buttonTexts[1].text = LocalizationManager.Instance.GetString(mission.missionName);
            }

            bool themeFound = false;

            Debug.Log("mission themes length: " + missionThemes.Length);

            for(int i = 0; i < missionThemes.Length; ++i) {
                Debug.Log("theme: " + missionThemes[i].theme.ToString());
            }

            // The loop doesn't break, so with several matching themes the last one sets colour and
            // icon.
            for(int i = 0; i < missionThemes.Length; ++i) {
                if(mission.poolId == missionThemes[i].theme) {
                    QuameLioMissionTheme debugTheme = missionThemes[i];
                    _buttonImages[0].color = debugTheme.activeColor;
                    _buttonImages[1].sprite = debugTheme.icon;
                    themeFound = true;
                }
            }

            if(! themeFound) {
                Debug.LogError("Error! Pool type couldn't be resolved! poold id: " + mission.poolId.ToString());
            }

            // Setting false first makes Toggle call RemoveContentFromPlayer, so the completion is
            // read before; a completed mission is then added back by the next line.
            bool completed = GameManager.Instance.PlayerData.HasCompletedMission(mission.id);
            IsToggled = false;

            if(completed) {
                IsToggled = true;
            }

            GetComponentInParent<DebugToolsBehaviour>().OnDebugToolsRefreshed += RefreshButton;
        }

        public void OnToggleButton() {
            // Flips and writes through IsToggled, so a click adds or removes the item for the
            // player.
            IsToggled = ! IsToggled;
        }

        private void Toggle(bool active) {
            foreach(Graphic graphic in GetComponentsInChildren<Graphic>(true)) {
                // Only alpha changes: 1.0 when active and 0.4 when not, so a theme colour keeps
                // its hue.
                graphic.color = active ? new Color(graphic.color.r, graphic.color.g, graphic.color.b, 1.0f) : new Color(graphic.color.r, graphic.color.g, graphic.color.b, 0.4f);
            }

            if(active) {
                AddContentItemToPlayer();
            } else {
                RemoveContentItemFromPlayer();
            }
        }

        private void AddContentItemToPlayer() {
            // Both helpers look up the parent DebugToolsBehaviour on every call.
            GetComponentInParent<DebugToolsBehaviour>().AddContentToPlayer(debugToolsItemType, id);
        }

        private void RemoveContentItemFromPlayer() {
            GetComponentInParent<DebugToolsBehaviour>().RemoveContentFromPlayer(debugToolsItemType, id);
        }

        /// <summary>
        /// Called on the refresh event. It reads the current player state and passes it back
        /// through IsToggled, which keeps the flag and writes that same state again.
        /// </summary>
        private void RefreshButton() {
            // Item types outside these four cases leave the row unchanged.
            switch(debugToolsItemType) {
                case DebugToolsContentItemType.CAR:
                    IsToggled = GameManager.Instance.PlayerData.HasItem(Utils.ItemType.Car, id);
                    break;
                case DebugToolsContentItemType.HELMET:
                    IsToggled = GameManager.Instance.PlayerData.HasItem(Utils.ItemType.Helmet, id);
                    break;
                case DebugToolsContentItemType.LEVEL:
                    IsToggled = GameManager.Instance.PlayerData.HasItem(Utils.ItemType.Level, id);
                    break;
				case DebugToolsContentItemType.MISSION:
					IsToggled = GameManager.Instance.PlayerData.HasCompletedMission(id);
					break;
			}
        }
    }
}
