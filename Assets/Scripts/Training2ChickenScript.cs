/*
 * Drives a pop-up target that rises to appearYPos while visible and sinks to disappearYPos while
 * hidden. Its timers count down only when it is not travelling. Each new appearance picks a random
 * x within ±maxXRange, clears the Animator's "Shooted" bool and re-enables ShootableArea. Shooted
 * counts at most one hit per appearance, hides the shootable area and starts the sink. No misses
 * are reported from here.
 */
using UnityEngine;

public class Training2ChickenScript : MonoBehaviour
{
    [SerializeField] private TrainingArea1Manager trainingAreaManager;
    private Animator anim;
    private RectTransform rect;
    [SerializeField] private float movementSpeed = 1;
    [SerializeField] private float maxXRange = 300;
    [SerializeField] private float disappearYPos = -160;
    [SerializeField] private float appearYPos;

    [SerializeField] private float minTimeBeforeAppear = 0.5f;
    [SerializeField] private float maxTimeBeforeAppear = 4f;
    [SerializeField] private float minAppearTime = 0.2f;
    [SerializeField] private float maxAppearTime = 0.3f;
    private float timeBeforeAppear;
    private float appearTime;
    private bool isVisible = false;
    private bool shooted = false;
    [SerializeField] private GameObject ShootableArea;
    private void Awake() {
        anim = GetComponent<Animator>();
        rect = GetComponent<RectTransform>();
    }
    private void OnEnable()
    {
        rect.localPosition = new Vector3(rect.localPosition.x, disappearYPos, rect.localPosition.z);
        timeBeforeAppear = Random.Range(minTimeBeforeAppear, maxTimeBeforeAppear);
        appearTime = Random.Range(minAppearTime, maxAppearTime);
        isVisible = false;
        shooted = false;
    }
    private void Update()
    {
        // Travel returns early, so the timers pause while the target moves. The position isn't
        // clamped, so it can stop up to one frame's step past either bound.
        if(isVisible && rect.localPosition.y < appearYPos){
            transform.Translate(Vector3.up * movementSpeed * Time.deltaTime, Space.World);
            return;
        }
        else if(!isVisible && rect.localPosition.y > disappearYPos){
            transform.Translate(Vector3.down * movementSpeed * Time.deltaTime, Space.World);
            return;
        }

        if(isVisible){
            appearTime -= Time.deltaTime;
            if(appearTime <= 0){
                appearTime = Random.Range(minAppearTime, maxAppearTime);
                isVisible = false;
            }
        }
        else{
            timeBeforeAppear -= Time.deltaTime;
            if(timeBeforeAppear <= 0){
                timeBeforeAppear = Random.Range(minTimeBeforeAppear, maxTimeBeforeAppear);
                // The new x is set while the target is still low, so it rises in its new spot
                // rather than sliding sideways.
                rect.localPosition = new Vector3(Random.Range(-maxXRange,maxXRange), rect.localPosition.y, rect.localPosition.z);
                anim.SetBool("Shooted", false);
                ShootableArea.SetActive(true);
                shooted = false;
                isVisible = true;
            }
        }
    }
    public void Shooted(){
        // The flag makes repeat calls do nothing until the next appearance resets it.
        if(!shooted){
            trainingAreaManager.AddHit();
            anim.SetBool("Shooted", true);
            ShootableArea.SetActive(false);
            appearTime = Random.Range(minAppearTime, maxAppearTime);
            isVisible = false;
            shooted = true;
        }
    }
}
