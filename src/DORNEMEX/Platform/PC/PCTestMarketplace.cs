/*
 * Builds a fixed catalog of ten fake products, and the marketplace reports itself enabled only
 * outside release builds. Entering, leaving, the indicator and product pages all finish at once.
 * Each product's text, price and image are derived from its index in a repeatable way.
 */
using System.Collections;
using UnityEngine;

namespace DORNEMEX.Platform.PC {

	public class PCTestMarketplace : IPlatformMarketplace {

		MarketplaceProduct make_product(int idx) {
			MarketplaceProduct p = new MarketplaceProduct();
			p.name = string.Format("Product {0}", idx);
			p.description = string.Format("This is a description for {0}.", p.name);
			// Prices follow the index, for example 3 gives "$3.99". Index 7 is replaced with
			// "$999.99".
			p.price = string.Format("${0}.99", idx);
			if (idx == 7) {
				p.price = string.Format("${0}.99", 999);
			}

			/* Mix things up in a predictable way so we can
			 * play with the UI and verify that it's behaving */
			const int LONG_TEXT_EVERY_NTH = 4;
			const int EVEN_IMAGE_IDX = 0;
			const int ODD_IMAGE_IDX = 1;
			const int APPEND_TIMES = 50;

			// idx % 4 == 3 selects indices 3 and 7 out of 0..9. The description is built from the
			// name before the suffix is added, so it still reads "Product 3".
			if (idx % LONG_TEXT_EVERY_NTH == (LONG_TEXT_EVERY_NTH - 1)) {
				p.name += " With an extra long name";
				p.description += " ";
				string baseline = p.description;
				// The description starts as one copy, and each pass appends another, ending at 51
				// copies. A blank line follows copies 12, 25 and 49, at i = 10, 23 and 47.
				for (int i = 0; i < APPEND_TIMES; i++) {
					p.description += baseline;
					const int APPEND_ON = 10;
					const int DOUBLE_ON = 23;
					const int TRIPLE_ON = 47;
					switch(i) {
						case APPEND_ON:
							p.description += "\n\n";
						break;

						case DOUBLE_ON:
							p.description += "\n\n";
						break;

						case TRIPLE_ON:
							p.description += "\n\n";
						break;
					}
				}
			}

			// Even indices get friendPic and odd ones get agentPic, so the images alternate along
			// the list.
			if (idx % 2 == EVEN_IMAGE_IDX) {
				p.image = MachStyleSupplier.friendPic.texture;
			} else {
				p.image = MachStyleSupplier.agentPic.texture;
			}

			return p;
		}

		bool IPlatformMarketplace.MarketplaceIsEnabled() {
			return !Policy.IsReleaseBuild();
		}

		string IPlatformMarketplace.GetMarketplaceName() {
			return "PCTestMarketplace";
		}

		IEnumerator IPlatformMarketplace.SetMarketplaceIndicator(bool active) {
			// do nothing
			yield break;
		}

		IEnumerator IPlatformMarketplace.EnterMarketplace() {
			yield break;
		}

		IEnumerator IPlatformMarketplace.LeaveMarketplace() {
			yield break;
		}

		MarketplaceProduct[] IPlatformMarketplace.GetProducts() {
			const int PRODUCTS_PER_GROUP = 2;
			// 5 * 2 = 10 products, built for indices 0 through 9.
			const int PRODUCT_COUNT = 5 * PRODUCTS_PER_GROUP;
			MarketplaceProduct[] ret = new MarketplaceProduct[PRODUCT_COUNT];
			for (int i = 0; i < PRODUCT_COUNT; i++) {
				ret[i] = make_product(i);
			}
			return ret;
		}

		IEnumerator IPlatformMarketplace.ViewProductPage(MarketplaceProductPlatformId plat_id) {
			yield break;
		}

	} // class PCTestMarketplace

} // namespace DORNEMEX.Platform.PC
