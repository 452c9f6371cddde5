/*
 * Drives a target that slides left and hides or shows on random timers. Each frame it moves left
 * in world space and jumps back to relocateXPos once its local x reaches maxXPos. The Animator's
 * "Visible" bool switches between hidden and visible phases, and each phase's length is drawn at
 * random. Shooted asks the manager to count a hit or a miss, depending on canBeShoot, and flashes
 * the matching effect. canBeShoot changes only through EnableCanBeShoot and DisableCanBeShoot, and
 * OnEnable resets it, the timers and the position on every activation.
 */
using System.Collections;
using UnityEngine;

public class Training1ChickenScript : MonoBehaviour
{
    [SerializeField] private TrainingArea1Manager trainingAreaManager;
    private Animator anim;
    private RectTransform rect;
    [SerializeField] private float movementSpeed = 1;
    [SerializeField] private float maxXPos = -300;
    [SerializeField] private float relocateXPos = 300;

    [SerializeField] private float minTimeBeforeAppear = 0.5f;
    [SerializeField] private float maxTimeBeforeAppear = 4f;
    [SerializeField] private float minAppearTime = 0.2f;
    [SerializeField] private float maxAppearTime = 1f;
    private float timeBeforeAppear;
    private float appearTime;
    private bool isVisible = false;
    private bool canBeShoot = false;

    [SerializeField] private GameObject hitEffect;
    [SerializeField] private GameObject missEffect;
    private Vector3 startPos;
    private void Awake()
    {
        anim = GetComponent<Animator>();
        rect = GetComponent<RectTransform>();
        // Captured once so OnEnable can put the target back at its scene position each time it is
        // re-enabled.
        startPos = rect.localPosition;
    }
    private void OnEnable()
    {
        isVisible = false;
        canBeShoot = false;
        rect.localPosition = startPos;
        timeBeforeAppear = Random.Range(minTimeBeforeAppear, maxTimeBeforeAppear);
        appearTime = Random.Range(minAppearTime, maxAppearTime);
    }
    private void Update()
    {
        transform.Translate(Vector3.left * movementSpeed * Time.deltaTime, Space.World);
        // Movement is applied in world space, but the wrap test reads local x. With the defaults,
        // once local x drops to -300 or below, it snaps to 300 and keeps y and z.
        if (rect.localPosition.x <= maxXPos)
        {
            rect.localPosition = new Vector3(relocateXPos, rect.localPosition.y, rect.localPosition.z);
        }
        // Only one timer runs at a time. When a phase ends, that phase's own timer is re-rolled
        // for its next turn. A visible phase therefore lasts between 0.2 and 1 second by default.
        if (isVisible)
        {
            appearTime -= Time.deltaTime;
            if (appearTime <= 0)
            {
                anim.SetBool("Visible", false);
                appearTime = Random.Range(minAppearTime, maxAppearTime);
                isVisible = false;
            }
        }
        else
        {
            timeBeforeAppear -= Time.deltaTime;
            if (timeBeforeAppear <= 0)
            {
                anim.SetBool("Visible", true);
                timeBeforeAppear = Random.Range(minTimeBeforeAppear, maxTimeBeforeAppear);
                isVisible = true;
            }
        }
    }
    public void Shooted()
    {
        if (canBeShoot)
        {
            // On a hit the target hides at once. Its hidden phase uses the timeBeforeAppear value
            // rolled when it last appeared.
            anim.SetBool("Visible", false);
            appearTime = Random.Range(minAppearTime, maxAppearTime);
            isVisible = false;
            trainingAreaManager.AddHit();
            StartCoroutine(EnableForFrame(hitEffect));
        }
        else
        {
            trainingAreaManager.AddMiss();
            StartCoroutine(EnableForFrame(missEffect));
        }
    }
    IEnumerator EnableForFrame(GameObject obj)
    {
        obj.SetActive(true);
        // Waits in real time, so the effect still turns off after 0.1 s even if Time.timeScale is
        // zero.
        yield return new WaitForSecondsRealtime(0.1f);
        obj.SetActive(false);
    }
    public void EnableCanBeShoot()
    {
        canBeShoot = true;
    }
    public void DisableCanBeShoot()
    {
        canBeShoot = false;
    }
}
