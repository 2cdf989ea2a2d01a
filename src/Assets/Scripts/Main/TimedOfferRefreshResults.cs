/*
 * Holds the outcome of one timed-offer reply: offers grouped by category, whether shop and darkweb
 * offers are available, and the shortest shop offer id with its remaining seconds.
 * TimedOfferRefresher fills it and TimedOfferDataContainer later refreshes the duration fields.
 */
using System.Collections.Generic;
using System.Linq;
using Happy.Messages;

namespace Crashers
{
    public class TimedOfferRefreshResults
    {
	    private Dictionary<string, List<TimedOfferData>> m_offersPerCategory = new Dictionary<string, List<TimedOfferData>>();
	    /// <summary>
	    /// -1 means no offer of that kind was seen.
	    /// </summary>
	    private int m_shortestShopOfferDurationSeconds = -1;
	    private int m_shortestDarkwebOfferDurationSeconds = -1;

	    public List<T> GetOffersInCategory<T>(string category) where T : TimedOfferData
	    {
		    if(m_offersPerCategory.ContainsKey(category))
			    return m_offersPerCategory[category].Cast<T>().ToList();
		    // An unknown category yields an empty list, never null.
		    return new List<T>();
	    }

	    public void AddTimedOffer(TimedOfferData offerToAdd)
	    {
		    string category = offerToAdd.Category;
		    // Offers whose id is "EMPTY" are filed under "EMPTY" whatever their category, so they
		    // never show up in a real category's list.
		    if (offerToAdd.OfferId == "EMPTY") {
			    category = "EMPTY";
		    }

		    if(!m_offersPerCategory.ContainsKey(category))
			    m_offersPerCategory.Add(category, new List<TimedOfferData>());

		    m_offersPerCategory[category].Add(offerToAdd);
	    }

	    public bool IsShopOfferAvailable { get; set; }
	    public bool IsDarkwebOfferAvailable { get; set; }
	    public string ShortestShopOfferId { get; set; }
	    public int ShortestShopOfferDurationSeconds {
		    get { return m_shortestShopOfferDurationSeconds;  }
		    set { m_shortestShopOfferDurationSeconds = value; }
	    }
	    public int ShortestDarkwebOfferDurationSeconds {
		    get { return m_shortestDarkwebOfferDurationSeconds; }
		    set { m_shortestDarkwebOfferDurationSeconds = value; }
	    }
    }
}
