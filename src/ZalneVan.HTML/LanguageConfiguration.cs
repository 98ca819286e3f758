/*
 * Represents one body language of a website; the constructor registers it in the site's
 * dictionary, so a second instance for the same language throws.
 */
namespace ZalneVan.HTML {
    using System;

    public class LanguageConfiguration {
        public readonly Website Website;
        public readonly string Language;
        public bool IsExist;
        public Uri FileRelativeDefault;

        public LanguageConfiguration(Website website, string language) {
            this.Website = website;
            this.Language = language;
            Website.LanguageConfigurationList.Add(language, this);
        }
    }
}
