/*
 * Per-page settings kept by a Website, keyed by the page's path relative to the Website folder and
 * registered there by the constructor. The owner link places a page under another page in the
 * tree; OwnerList turns the chain of owners into an ordered list, and Page finds the matching page
 * read from disk.
 */
namespace ZalneVan.HTML {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class PageConfiguration {
        public readonly Website Website;
        public readonly Uri FileRelative;
        public Uri FileRelativeOwner;
        public bool IsExist;
        public string NavigationTitle;
        public bool IsEnabled;

        public PageConfiguration(Website website, Uri fileRelative) {
            this.Website = website;
            this.FileRelative = fileRelative;
            this.Website.PageConfigurationList.Add(FileRelative, this);
        }

        public Uri FileAbsolute {
            get {
                return new Uri(ApplicationUtil.WebsiteFolder(this.Website.ConfigurationFile), FileRelative);
            }
        }

        /// <summary>
        /// Adds this page, then follows FileRelativeOwner recursively. If this page is already in
        /// the list the chain has a cycle and the list becomes just this page; if the owner does
        /// not exist or has another body language, the list is cleared and restarted with this
        /// page. An owner path that matches no configuration ends the chain.
        /// </summary>
        private void OwnerListRecursive(List<PageConfiguration> result) {
            if (result.Contains(this)) {       // Cycle
                result.Clear();
                result.Add(this);
                return;
            }
            result.Add(this);
            if (FileRelativeOwner != null) {
                foreach (PageConfiguration pageConfiguration in Website.PageConfigurationList.Values) {
                    if (FileRelativeOwner == pageConfiguration.FileRelative) {
                        if (!pageConfiguration.IsExist) {
                            // Reset
                            result.Clear();
                            result.Add(this);
                        } else if (this.Page.BodyLanguage != pageConfiguration.Page.BodyLanguage) {
                            // Reset
                            result.Clear();
                            result.Add(this);
                        } else {
                            pageConfiguration.OwnerListRecursive(result);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the owners outermost first, without the page itself: for A owned by B owned by C
        /// the walk gives [A, B, C] and the result is [C, B]. For a cycle A, B, A the walk ends as
        /// [A], so the result is empty.
        /// </summary>
        public PageConfiguration[] OwnerList {
            get {
                List<PageConfiguration> result = new List<PageConfiguration>();
                OwnerListRecursive(result);
                result.Remove(this);
                result.Reverse();
                return result.ToArray();
            }
        }
        /// <summary>
        /// Searches PageList by relative path and returns null when the page is not on disk.
        /// </summary>
        public Page Page {
            get {
                Page result = null;
                foreach (Page page in this.Website.PageList.Values) {
                    if (page.FileRelative == this.FileRelative) {
                        result = page;
                        break;
                    }
                }
                return result;
            }
        }
    }
}
