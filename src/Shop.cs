/*
 * Drives the shop carousel's previous and next buttons. Each frame it shows or hides them from the
 * HorizontalScrollSnap's current page and child count. Close returns to the previous screen.
 */
using UnityEngine;
using SmartLocalization;

using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.UI.Extensions;

public class Shop : CommonBehaviour
{
	[SerializeField]
	HorizontalScrollSnap hss;
	[SerializeField]
	RectTransform rtContent;
	[SerializeField]
	GameObject prevButton;
	[SerializeField]
	GameObject nextButton;

	private void Update()
	{
		hss.CurrentScreen();

		// With no pages, both buttons are hidden.
		if (hss.Content.childCount == 0)
		{
			if (prevButton.activeInHierarchy)
			{
				prevButton.SetActive(false);
			}

			if (nextButton.activeInHierarchy)
			{
				nextButton.SetActive(false);
			}
		}
		else
		{
			// With three pages: page 0 shows only next, page 1 shows both, and page 2 shows only
			// previous. A single page shows neither.
			if (hss.CurrentPage != 0 && hss.CurrentPage != hss.Content.childCount - 1)
			{
				if (!nextButton.activeInHierarchy)
				{
					nextButton.SetActive(true);
				}
				if (!prevButton.activeInHierarchy)
				{
					prevButton.SetActive(true);
				}
			}
			else if (hss.CurrentPage == 0)
			{
				if ((hss.Content.childCount > 1) && !nextButton.activeInHierarchy)
				{
					nextButton.SetActive(true);
				}
				else if ((hss.Content.childCount == 1) && nextButton.activeInHierarchy)
				{
					nextButton.SetActive(false);
				}

				if (prevButton.activeInHierarchy)
				{
					prevButton.SetActive(false);
				}
			}
			else if (hss.CurrentPage == hss.Content.childCount - 1)
			{
				if ((hss.Content.childCount > 1) && !prevButton.activeInHierarchy)
				{
					prevButton.SetActive(true);
				}
				if (nextButton.activeInHierarchy)
				{
					nextButton.SetActive(false);
				}
			}
		}
	}

	public void Close()
	{
		ScreenManager.GoToPrevScreen();
	}
}
