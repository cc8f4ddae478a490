/*
 * Holds the static IsRunning flag that gates most gameplay and counts a session down from
 * SessionTime. Awake makes sure InputHandler and TavernManager exist on the same object. Start
 * asks the tavern to Setup, and when TavernReady fires the keys are wired to the waiter and the
 * camera starts following. Space both serves and starts a session. EndGame shows the final panel
 * with the satisfaction count.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GGJ19.Home.Management {
    public class GameManager : MonoBehaviour {
        /// <summary>
        /// Static, so customers, the waiter and the tavern read it without holding a reference.
        /// </summary>
        public static bool IsRunning { get; protected set; }

        public CameraMotion camMotion;
        public CanvasGroup finalDisplay;
        public Text finalScore;
        public Text timeText;
        float currentSessionTime;
        public float SessionTime = 90f;
        InputHandler inputHandler;
        TavernManager tavernManager;

        private void Awake() {
            // The component is looked up and assigned inside the test; if none is found, one is
            // added.
            if (!(inputHandler = GetComponent<InputHandler>())) {
                inputHandler = gameObject.AddComponent<InputHandler>();
            }

            if (!(tavernManager = GetComponent<TavernManager>())) {
                tavernManager = gameObject.AddComponent<TavernManager>();
            }
        }

        private void Start() {
            tavernManager.TavernReady -= LinkInput;
            // The handler must be subscribed before Setup, because Setup raises TavernReady
            // synchronously.
            tavernManager.TavernReady += LinkInput;
            tavernManager.Setup();
        }

        void LinkInput() {
            inputHandler.EventRight -= tavernManager.WaiterReference.GoToNext;
            inputHandler.EventLeft -= tavernManager.WaiterReference.GoToPrevious;
            inputHandler.EventCtrl -= tavernManager.WaiterReference.ChangeDish;
            inputHandler.EventSpace -= tavernManager.WaiterReference.Serve;
            inputHandler.EventSpace -= StartGame;
            inputHandler.EventRight += tavernManager.WaiterReference.GoToNext;
            inputHandler.EventLeft += tavernManager.WaiterReference.GoToPrevious;
            inputHandler.EventCtrl += tavernManager.WaiterReference.ChangeDish;
            inputHandler.EventSpace += tavernManager.WaiterReference.Serve;
            // StartGame runs after Serve on the same key. When stopped, Serve returns early and
            // StartGame begins a round; while running, Serve acts and StartGame only hides the
            // panel.
            inputHandler.EventSpace += StartGame;
            camMotion.Setup();
        }

        private void Update() {
            if (IsRunning) {
                currentSessionTime -= Time.deltaTime;
                if (currentSessionTime <= 0) {
                    EndGame();
                }
                Debug.Log(currentSessionTime);
            }
            // Truncates toward zero: 12.7 shows 12, and a slightly negative time left after
            // EndGame shows 0.
            int roundTime_int = (int)currentSessionTime;
            timeText.text = roundTime_int.ToString();
        }

        void StartGame() {
            finalDisplay.alpha = 0f;
            finalDisplay.blocksRaycasts = false;
            finalDisplay.interactable = false;

            if (!IsRunning) {
                tavernManager.ResetGame();
                ScoreManager.satisfactionLevel = 0;
                ScoreManager.dissatisfactionLevel = 0;
                // IsRunning must be true before tavernManager.StartGame, because the FillSeat
                // coroutines it starts exit at once while the game is not running.
                IsRunning = true;
                currentSessionTime = SessionTime;
                tavernManager.StartGame();
            }
        }

        void EndGame() {
            finalDisplay.interactable = true;
            finalDisplay.blocksRaycasts = true;
            finalDisplay.alpha = 1f;
            finalScore.text = ScoreManager.satisfactionLevel.ToString();
            IsRunning = false;
        }
    }
}
